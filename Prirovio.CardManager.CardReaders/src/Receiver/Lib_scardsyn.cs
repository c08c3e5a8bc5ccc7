using System.Runtime.InteropServices;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    /// <summary>
    /// The OMNIKEY synchronous-card library (scardsyn) for 3-wire-bus memory cards, on a card
    /// handle from SCard.SCardConnect. Every call returns 0 on success.
    /// </summary>
    public static class Lib_scardsyn
    {
        [DllImport("scardsyn.dll")]
        public static extern int SCard3WBPReadData(int hCard, int ulBytesToRead, ref byte pbData, int ulAddress);

        /// <summary>
        /// The card must have accepted the PIN on this handle first.
        /// </summary>
        [DllImport("scardsyn.dll")]
        public static extern int SCard3WBPWriteData(int hCard, int ulDataLen, ref byte pbData, int ulAddress, int ulProtect);

        [DllImport("scardsyn.dll")]
        public static extern int SCard3WBPPresentPIN(int hCard, int ulPINLen, ref byte pbPIN);

        [DllImport("scardsyn.dll")]
        public static extern int SCard3WBPChangePIN(int hCard, int ulOldPINLen, ref byte pbOldPIN, int ulNewPINLen, ref byte pbNewPIN);
    }
}
