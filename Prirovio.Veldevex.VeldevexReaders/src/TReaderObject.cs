using System;
using System.Threading;
using PCSC;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// One PC/SC reader: its card state and ATR, kept current by a TCardStateThread, and the card
    /// connection that the commands are sent on.
    /// </summary>
    public class TReaderObject
    {
        /// <summary>
        /// Last state reported by the watcher thread; DoCardStateChanged reads it.
        /// </summary>
        public SCARD_READERSTATE mSCardReaderState;

        public event EventHandler CardStateChanged;

        private readonly string mReaderName;
        private readonly IntPtr mPCSCDeviceContext;
        private IntPtr mCardHandle;
        private uint mActiveProtocol;
        private PcscApi.TCardState mCardState;
        private string mATR = "";
        private TCardStateThread mCardStateThread;

        public TReaderObject(string ReaderName, IntPtr Context)
        {
            this.mReaderName = ReaderName;
            this.mPCSCDeviceContext = Context;
        }

        public string ReaderName => this.mReaderName;

        public PcscApi.TCardState CardState => this.mCardState;

        public bool CardHandleValid => this.mCardHandle != IntPtr.Zero;

        /// <summary>
        /// The card's ATR as upper-case hex bytes separated by single spaces; "" without a card.
        /// </summary>
        public string ATR => this.mATR;

        /// <summary>
        /// Starts watching the reader on a background thread, which lives as long as the process.
        /// </summary>
        public void Start()
        {
            this.mCardStateThread = new TCardStateThread(this);
            new Thread(this.mCardStateThread.ThreadProc) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (this.mCardStateThread != null)
            {
                this.mCardStateThread.Terminated = true;
            }
            if (this.CardHandleValid)
            {
                this.SCDisconnect();
            }
        }

        /// <summary>
        /// Takes the card state and ATR from mSCardReaderState and tells the subscribers.
        /// </summary>
        public void DoCardStateChanged()
        {
            uint state = this.mSCardReaderState.dwEventState;
            if ((state & PcscApi.SCARD_STATE_PRESENT) == 0)
            {
                this.mCardState = (state & PcscApi.SCARD_STATE_EMPTY) != 0 ? PcscApi.TCardState.csNoCard : PcscApi.TCardState.csUnknown;
            }
            else if ((state & PcscApi.SCARD_STATE_MUTE) != 0)
            {
                this.mCardState = PcscApi.TCardState.csBadCard;
            }
            else if ((state & PcscApi.SCARD_STATE_EXCLUSIVE) != 0)
            {
                this.mCardState = PcscApi.TCardState.csExclusive;
            }
            else
            {
                this.mCardState = (state & PcscApi.SCARD_STATE_INUSE) != 0 ? PcscApi.TCardState.csShared : PcscApi.TCardState.csAvailable;
            }
            this.mATR = (state & PcscApi.SCARD_STATE_PRESENT) != 0 ? TTools.ByteArrayToHexStringSplitter(this.mSCardReaderState.rgbAtr, this.mSCardReaderState.cbAtr, 0) : "";
            this.CardStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Connects to the card with the given share mode (1 exclusive, 2 shared), T=0 or T=1;
        /// a connection already held is closed first. Returns the PC/SC status, 0 on success.
        /// </summary>
        public uint SCConnect(uint ShareMode)
        {
            if (this.CardHandleValid)
            {
                this.SCDisconnect();
            }
            IntPtr handle = IntPtr.Zero;
            uint result = PcscApi.SCardConnect(this.mPCSCDeviceContext, this.mReaderName, ShareMode, PcscApi.SCARD_PROTOCOL_T0 | PcscApi.SCARD_PROTOCOL_T1, ref handle, ref this.mActiveProtocol);
            if (result == 0)
            {
                this.mCardHandle = handle;
            }
            return result;
        }

        /// <summary>
        /// Closes the card connection and leaves the card as it is.
        /// </summary>
        public uint SCDisconnect()
        {
            uint result = PcscApi.SCardDisconnect(this.mCardHandle, PcscApi.SCARD_LEAVE_CARD);
            this.mCardHandle = IntPtr.Zero;
            return result;
        }

        /// <summary>
        /// Sends SendLength bytes of SendBuffer on the card connection. RecvLength holds the room
        /// in RecvBuffer on entry and the reply's length (status word included) on return.
        /// </summary>
        public uint SCTransmit(byte[] SendBuffer, byte[] RecvBuffer, uint SendLength, ref uint RecvLength)
        {
            PcscApi.SCARD_IO_REQUEST pci = new PcscApi.SCARD_IO_REQUEST { dwProtocol = this.mActiveProtocol, cbPciLength = 8 };
            return PcscApi.SCardTransmit(this.mCardHandle, ref pci, SendBuffer, SendLength, IntPtr.Zero, RecvBuffer, ref RecvLength);
        }

        /// <summary>
        /// Transmits whether or not a connection is held: without one it first connects shared.
        /// SlotType is the slot the caller names (0 contactless, 1 memory card, 2 contact); this
        /// object is one reader slot already, so the frame goes to its card.
        /// </summary>
        public uint SCTransmitByForce(byte[] SendBuffer, byte[] RecvBuffer, uint SendLength, ref uint RecvLength, int SlotType)
        {
            if (!this.CardHandleValid)
            {
                uint result = this.SCConnect(PcscApi.SCARD_SHARE_SHARED);
                if (result != 0)
                {
                    return result;
                }
            }
            return this.SCTransmit(SendBuffer, RecvBuffer, SendLength, ref RecvLength);
        }
    }
}
