namespace Prirovio.CardManager.CardReaders
{
    /// <summary>
    /// PC/SC share mode for SCardConnect, passed to it as int.
    /// </summary>
    public enum SCARD_ShareModeType
    {
        SCARD_SHARE_SHARED = 2
    }
}
