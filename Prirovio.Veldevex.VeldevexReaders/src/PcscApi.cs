using System;
using System.Runtime.InteropServices;

namespace PCSC
{
    /// <summary>
    /// The PC/SC calls of winscard (Windows declarations: DWORD results and lengths, ANSI reader
    /// names) that the reader objects and their watcher threads make.
    /// </summary>
    public class PcscApi
    {
        /// <summary>
        /// What a reader object knows of the card in its reader, from the PC/SC event state.
        /// </summary>
        public enum TCardState
        {
            csUnknown,
            csExclusive,
            csShared,
            csAvailable,
            csBadCard,
            csNoCard
        }

        /// <summary>
        /// Protocol control information passed with every transmit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        public const uint SCARD_PROTOCOL_T0 = 1;
        public const uint SCARD_PROTOCOL_T1 = 2;
        public const uint SCARD_SHARE_SHARED = 2;
        public const uint SCARD_LEAVE_CARD = 0;

        public const uint SCARD_STATE_EMPTY = 0x10;
        public const uint SCARD_STATE_PRESENT = 0x20;
        public const uint SCARD_STATE_EXCLUSIVE = 0x80;
        public const uint SCARD_STATE_INUSE = 0x100;
        public const uint SCARD_STATE_MUTE = 0x200;

        [DllImport("winscard.dll")]
        public static extern uint SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, ref IntPtr phContext);

        [DllImport("winscard.dll")]
        public static extern uint SCardReleaseContext(IntPtr hContext);

        /// <summary>
        /// The reader names as one ANSI multi-string. A null buffer asks only for its size.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        public static extern uint SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref uint pcchReaders);

        /// <summary>
        /// Waits up to dwTimeout ms for the reader's state to differ from dwCurrentState.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardGetStatusChangeA", CharSet = CharSet.Ansi)]
        public static extern uint SCardGetStatusChange(IntPtr hContext, uint dwTimeout, ref SCARD_READERSTATE rgReaderStates, uint cReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        public static extern uint SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, ref IntPtr phCard, ref uint pdwActiveProtocol);

        [DllImport("winscard.dll")]
        public static extern uint SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll")]
        public static extern uint SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, uint cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref uint pcbRecvLength);
    }
}
