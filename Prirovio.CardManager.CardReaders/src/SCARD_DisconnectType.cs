/*
 * Card dispositions for SCardDisconnect, with the PC/SC constant values.
 */
namespace Prirovio.CardManager.CardReaders
{
    public enum SCARD_DisconnectType
    {
        SCARD_LEAVE_CARD = 0,
        SCARD_RESET_CARD = 1,
        SCARD_UNPOWER_CARD = 2,
        SCARD_EJECT_CARD = 3
    }
}
