namespace Prirovio.CardManager.CardReaders
{
    /// <summary>
    /// PC/SC protocol for SCardConnect, passed to it as int.
    /// </summary>
    public enum SCARD_ProtocolType
    {
        SCARD_PROTOCOL_T0 = 1
    }
}
