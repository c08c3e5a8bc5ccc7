namespace Prirovio.GemCard
{
    /// <summary>
    /// PC/SC share mode for SCardConnect.
    /// </summary>
    public enum SHARE
    {
        SCARD_SHARE_SHARED = 2
    }

    /// <summary>
    /// PC/SC protocols offered by SCardConnect.
    /// </summary>
    public enum PROTOCOL
    {
        SCARD_PROTOCOL_T0orT1 = 3
    }

    /// <summary>
    /// PC/SC reader attributes for SCardGetAttrib.
    /// </summary>
    public enum SCARD_ATTR_VALUE : uint
    {
        ATR_STRING = 0x00090303
    }

    /// <summary>
    /// PC/SC dispositions for SCardDisconnect.
    /// </summary>
    public enum DISCONNECT
    {
        SCARD_UNPOWER_CARD = 2
    }
}
