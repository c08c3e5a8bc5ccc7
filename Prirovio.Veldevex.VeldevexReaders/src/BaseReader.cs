/*
 * Drives smart-card readers through PC/SC and through a separate MCard memory-card interface. The
 * constructor opens a PC/SC context and starts a background thread. Each time that thread reports
 * a change, the list of per-reader objects is rebuilt under a lock, and each reader object raises
 * card-state events into the same lock. The card operations take the reader at ReaderIndex and
 * transmit byte commands built from hex text, loading the active key before each authenticated
 * step. The MCard path runs in order: DoMCardTest sets up the context, DoConnectToMemCard opens
 * hMCard, the PIN, read, write and protect calls use that handle, and DisconnectSmart or
 * DoCardTest closes it. The virtual block and sector methods return default values here, and the
 * helpers at the end convert between hex, ASCII and Base64 text.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using PCSC;

namespace Prirovio.Veldevex.VeldevexReaders
{
    public abstract class BaseReader
    {
        /// <summary>
        /// Held only for the NewKey property; no method shown here reads it.
        /// </summary>
        private string m_newKey;

        protected PCSC.PcscApi mPCSCRaw;

        /// <summary>
        /// PC/SC context set by InitPCSC. Every reader object created in UpdatePCSCReaderList, and
        /// the MCard initialization in DoMCardTest, receive it.
        /// </summary>
        protected IntPtr mPCSCDeviceContext;

        /// <summary>
        /// One TReaderObject per connected reader. Entries that are still present keep their
        /// relative order and new readers are appended, so the position a given ReaderIndex points
        /// at can shift after a refresh.
        /// </summary>
        protected ArrayList mReaderList;

        /// <summary>
        /// Lock object taken by ReaderListChanged and CardStateChanged, so a list rebuild and a
        /// card-state update never run at the same time.
        /// </summary>
        protected object mCriticalSection;

        protected TReaderListThread mReaderListThread;

        protected Thread mReaderListThreadThread;

        /// <summary>
        /// Position in mReaderList that every card operation uses. A negative value makes those
        /// methods return false or empty without touching the list.
        /// </summary>
        protected int ReaderIndex;

        /// <summary>
        /// Stored as space-separated hex pairs, because the command builders append it directly
        /// after a spaced command prefix.
        /// </summary>
        protected string m_activeKey;

        /// <summary>
        /// Set by DoCardTest and cleared by EndMemoryCardProcess.
        /// </summary>
        protected bool IsinProcess;

        protected IntPtr mMCardContext;

        /// <summary>
        /// MCard card handle filled by DoConnectToMemCard and passed to the PIN, memory, attribute
        /// and disconnect calls.
        /// </summary>
        protected IntPtr hMCard;

        protected string strRdrLst;

        /// <summary>
        /// Status of the most recent MCard call, written by the memory-card methods so callers can
        /// inspect it after a 0/1 result.
        /// </summary>
        protected long lReturn;

        protected string[] CardTypeName;

        /// <summary>
        /// Size of the command and reply buffers the derived readers give each transmit.
        /// </summary>
        protected const int intBufferSize = MCardDeclarations.intBufferSize;

        /// <summary>
        /// Replacing the list swaps the collection that later refreshes and card operations index
        /// into; the old entries are not disposed here.
        /// </summary>
        public ArrayList ReaderList
        {
            get
            {
                return this.mReaderList;
            }
            set
            {
                this.mReaderList = value;
            }
        }

        public string ActiveKey
        {
            get
            {
                return this.m_activeKey;
            }
            // Takes an unspaced hex string and inserts a space after every two characters. For
            // example "A0A1A2A3A4A5" is stored as "A0 A1 A2 A3 A4 A5". An odd-length value throws,
            // because the last Substring asks for two characters when only one is left.
            set
            {
                string spacedKey = "";
                int position = 0;
                int lastIndex = value.Length - 1;
                for (int i = 0; i <= lastIndex; i++)
                {
                    // Only even positions start a pair, so the loop advances by one character but
                    // consumes two at a time through position.
                    if (i % 2 == 0)
                    {
                        spacedKey = spacedKey + value.Substring(position, 2) + " ";
                        position += 2;
                    }
                }
                this.m_activeKey = spacedKey.Trim();

            }
        }

        public int SelectedReader
        {
            get
            {
                return this.ReaderIndex;
            }
            // No range check: an index past the end of mReaderList fails later, inside the method
            // that dereferences it.
            set
            {
                this.ReaderIndex = value;
            }
        }

        public string NewKey
        {
            get
            {
                return this.m_newKey;
            }
            set
            {
                this.m_newKey = value;
            }
        }

        public BaseReader(int ReaderIndex)
        {
            this.m_newKey = "";
            // GetObjectValue leaves reference types unchanged, so this is a plain new object used
            // as the lock.
            this.mCriticalSection = RuntimeHelpers.GetObjectValue(new object());
            this.ReaderIndex = 0;
            // Default key, already in the spaced form that the command builders expect.
            this.m_activeKey = "FF FF FF FF FF FF";
            this.CardTypeName = new string[20];
            this.mReaderList = new ArrayList();
            this.mPCSCRaw = new PcscApi();
            this.ReaderIndex = ReaderIndex;
            // The PC/SC context must exist before the list thread starts, because each refresh
            // passes mPCSCDeviceContext to SCardListReaders and to new reader objects.
            this.InitPCSC();
            this.mReaderListThread = new TReaderListThread();
            this.mReaderListThread.ReaderListChanged += this.ReaderListChanged;
            this.mReaderListThreadThread = new Thread(this.mReaderListThread.ThreadProc);
            this.mReaderListThreadThread.Start();
            // Direct call that fills mReaderList straight away, instead of waiting for the
            // thread's first change event.
            this.ReaderListChanged(null, null);
        }

        /// <summary>
        /// Converts an even-length hex string into bytes, two characters per byte. For "0A1B": the
        /// array size is Round(4/2 - 1) + 1 = 2, giving { 0x0A, 0x1B }. Empty input gives an empty
        /// array, and an odd length throws at the final Substring.
        /// </summary>
        public byte[] HexToBytes(string Hex)
        {
            int length = Hex.Length;
            byte[] bytes = new byte[(int)Math.Round((double)length / 2.0 - 1.0) + 1];
            for (int i = 0; i < length; i += 2)
            {
                bytes[(int)Math.Round((double)i / 2.0)] = Convert.ToByte(Hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Returns the low 16 bits as { low, high }. For 300, "X4" gives "012C", so the result is {
        /// 0x2C, 0x01 }. Values above 0xFFFF format to more than four digits, and only the first
        /// four are then read. For 0x12345 that gives { 0x34, 0x12 }.
        /// </summary>
        public byte[] ConvertToHexBytes(int number)
        {
            string hexText = number.ToString("X4");
            byte lowByte = Convert.ToByte(hexText.Substring(2, 2), 16);
            byte highByte = Convert.ToByte(hexText.Substring(0, 2), 16);
            byte[] bytes = new byte[2]
            {
                lowByte,
                highByte
            };
            return bytes;
        }

        protected void InitPCSC()
        {
            // The returned status is not checked. On failure mPCSCDeviceContext keeps whatever
            // value it had, and later calls that use it report their own errors.
            uint status = PcscApi.SCardEstablishContext(0u, IntPtr.Zero, IntPtr.Zero, ref this.mPCSCDeviceContext);
        }

        /// <summary>
        /// Raised by the reader-list thread and called once by the constructor. It rebuilds
        /// mReaderList while holding mCriticalSection.
        /// </summary>
        protected void ReaderListChanged(object Sender, EventArgs e)
        {
            object lockObject = this.mCriticalSection;
            // Visual Basic runtime check that throws if the lock target is a value type, since
            // boxing would produce a new object on each lock.
            ObjectFlowControl.CheckForSyncLockOnValueType(lockObject);
            bool lockTaken = false;
            try
            {
                // The ref lockTaken form lets the finally block release the lock only when it was
                // actually acquired.
                Monitor.Enter(lockObject, ref lockTaken);
                this.UpdatePCSCReaderList();
                this.UpdateButtons(this.ReaderIndex);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Raised by a TReaderObject whose card state changed. It refreshes under the same lock as
        /// the reader-list rebuild.
        /// </summary>
        protected void CardStateChanged(object Sender, EventArgs e)
        {
            try
            {
                string stateText = "";
                object lockObject = this.mCriticalSection;
                ObjectFlowControl.CheckForSyncLockOnValueType(lockObject);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(lockObject, ref lockTaken);
                    // A sender that is not a TReaderObject throws here; the outer catch swallows
                    // it and the event is ignored.
                    TReaderObject tReaderObject = (TReaderObject)Sender;
                    if (tReaderObject == null)
                    {
                    }
                    else
                    {
                        switch (tReaderObject.CardState)
                        {
                            case PcscApi.TCardState.csExclusive:
                                {
                                    stateText = "exclusive";
                                    break;
                                }
                            case PcscApi.TCardState.csShared:
                                {
                                    stateText = "shared";
                                    break;
                                }
                            case PcscApi.TCardState.csAvailable:
                                {
                                    stateText = "available";
                                    break;
                                }
                            case PcscApi.TCardState.csBadCard:
                                {
                                    stateText = "bad card";
                                    break;
                                }
                            case PcscApi.TCardState.csNoCard:
                                {
                                    stateText = "no card";
                                    break;
                                }
                            default:
                                {
                                    stateText = "unknown";
                                    break;
                                }
                        }

                        this.UpdateButtons(this.ReaderIndex);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
            catch (Exception ex)
            {
                // SetProjectError followed by ClearProjectError records and then clears the Visual
                // Basic Err state, so the exception is simply swallowed.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Reconciles mReaderList with the names PC/SC reports now. Readers that disappeared are
        /// removed and disposed, and newly seen names get a started TReaderObject. Any exception is
        /// swallowed, so the list can be left partly updated.
        /// </summary>
        protected void UpdatePCSCReaderList()
        {
            try
            {
                bool readerFound = false;
                ArrayList readerNames = null;
                TReaderObject tReaderObject = null;
                readerNames = new ArrayList();
                this.GetPCSCReaderList(readerNames);
                int lastIndex = this.mReaderList.Count - 1;
                // Walks backwards, so removing an entry does not shift the indices still to be
                // visited.
                for (int i = lastIndex; i >= 0; i += -1)
                {
                    tReaderObject = (TReaderObject)this.mReaderList[i];
                    // ArrayList.Contains uses string equality, so the match is exact and
                    // case-sensitive.
                    if (!readerNames.Contains(tReaderObject.ReaderName))
                    {
                        this.mReaderList.Remove(tReaderObject);
                        if (tReaderObject != null)
                        {
                            tReaderObject.Dispose();
                        }
                    }
                }
                IEnumerator nameEnumerator = readerNames.GetEnumerator();
                while (nameEnumerator.MoveNext())
                {
                    string readerName = Conversions.ToString(nameEnumerator.Current);
                    readerFound = false;
                    IEnumerator readerEnumerator = this.mReaderList.GetEnumerator();
                    while (readerEnumerator.MoveNext())
                    {
                        TReaderObject existingReader = (TReaderObject)readerEnumerator.Current;
                        // Passing false to CompareString selects binary comparison, which is also
                        // case-sensitive and consistent with the Contains test above.
                        if (Operators.CompareString(existingReader.ReaderName, readerName, false) == 0)
                        {
                            readerFound = true;
                        }
                    }
                    if (!readerFound)
                    {
                        tReaderObject = new TReaderObject(readerName, this.mPCSCDeviceContext);
                        // Subscribes before Start, so a state change raised as soon as the reader
                        // starts is not missed.
                        tReaderObject.CardStateChanged += this.CardStateChanged;
                        this.mReaderList.Add(tReaderObject);
                        tReaderObject.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Fills ReaderList with the reader names PC/SC reports, using two calls. The first call,
        /// with a null buffer, gets the required size, and the second call fills the buffer. The
        /// list is cleared first, so any failure leaves it empty.
        /// </summary>
        protected void GetPCSCReaderList(ArrayList ReaderList)
        {
            try
            {
                byte[] readerBytes = null;
                uint status = 0u;
                uint bufferSize = 0u;
                bufferSize = 0u;
                ReaderList.Clear();
                status = PcscApi.SCardListReaders(this.mPCSCDeviceContext, null, null, ref bufferSize);
                if (status == 0u)
                {
                    // Allocates exactly bufferSize bytes. The subtract-and-add form is
                    // overflow-checked.
                    readerBytes = new byte[(int)(checked(unchecked((long)bufferSize - 1L) + 1L))];
                    status = PcscApi.SCardListReaders(this.mPCSCDeviceContext, null, readerBytes, ref bufferSize);
                    if (status == 0u)
                    {
                        StringBuilder stringBuilder = new StringBuilder("");
                        // The reply is a series of NUL-terminated names ending in one extra NUL.
                        // Stopping at bufferSize - 2 skips that final NUL. For "A\0B\0\0",
                        // bufferSize is 5, so i runs 0..3 and yields "A" and "B". A size of 0
                        // gives -2 and no iterations.
                        int lastIndex = (int)(checked(unchecked((long)bufferSize - 2L)));
                        for (int i = 0; i <= lastIndex; i++)
                        {
                            if (readerBytes[i] != 0)
                            {
                                // Each byte becomes one char, so names are read as single-byte
                                // text.
                                stringBuilder.Append(Convert.ToChar(readerBytes[i]));
                            }
                            else
                            {
                                // Each NUL ends the current name. The builder is reset so the next
                                // name starts empty.
                                ReaderList.Add(stringBuilder.ToString());
                                stringBuilder.Length = 0;
                            }
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Same two-call listing as the instance overload, but it takes the context as an argument.
        /// This lets the static helpers list readers without a BaseReader instance.
        /// </summary>
        protected static void GetPCSCReaderList(ArrayList ReaderList, IntPtr mPCSCDeviceContext)
        {
            try
            {
                byte[] readerBytes = null;
                uint status = 0u;
                uint bufferSize = 0u;
                bufferSize = 0u;
                ReaderList.Clear();
                status = PcscApi.SCardListReaders(mPCSCDeviceContext, null, null, ref bufferSize);
                if (status == 0u)
                {
                    // Size expression identical to the instance overload: exactly bufferSize
                    // bytes.
                    readerBytes = new byte[(int)(checked(unchecked((long)bufferSize - 1L) + 1L))];
                    status = PcscApi.SCardListReaders(mPCSCDeviceContext, null, readerBytes, ref bufferSize);
                    if (status == 0u)
                    {
                        StringBuilder stringBuilder = new StringBuilder("");
                        // Stops before the terminating extra NUL, as in the instance overload.
                        int lastIndex = (int)(checked(unchecked((long)bufferSize - 2L)));
                        for (int i = 0; i <= lastIndex; i++)
                        {
                            if (readerBytes[i] != 0)
                            {
                                stringBuilder.Append(Convert.ToChar(readerBytes[i]));
                            }
                            else
                            {
                                ReaderList.Add(stringBuilder.ToString());
                                stringBuilder.Length = 0;
                            }
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// A negative index returns at once. Any exception raised here, such as an out-of-range
        /// index, is swallowed. That matters because this method runs in the finally blocks of the
        /// connect and transfer methods.
        /// </summary>
        protected void UpdateButtons(int ReaderIndex)
        {
            try
            {
                if (ReaderIndex < 0)
                {
                }
                else
                {
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    if (tReaderObject.CardState == PcscApi.TCardState.csAvailable || tReaderObject.CardState == PcscApi.TCardState.csExclusive || tReaderObject.CardState == PcscApi.TCardState.csShared)
                    {
                        if (tReaderObject.CardHandleValid)
                        {
                        }
                        else
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
        /// <summary>
        /// Base implementation returns null; the byte-level operations below likewise return only
        /// default values here.
        /// </summary>
        public virtual Hashtable ReadSector(byte SectionNumber)
        {
            Hashtable result = default;
            return result;
        }

        public virtual string ReadBlock(byte SectionNumber, byte BlockNumber)
        {
            string result = default;
            return result;
        }

        public virtual bool WriteBlock(byte SectionNumber, int BlockNumber, string BlockData)
        {
            bool result = default;
            return result;
        }

        public virtual bool WriteSection(byte SectionNumber, Hashtable HtData)
        {
            bool result = default;
            return result;
        }

        /// <summary>
        /// Base implementation returns false without touching the buffers or the length arguments.
        /// </summary>
        public virtual bool ExecuteCommand(IntPtr command, ref int commandLen, IntPtr resultBuffer, ref int receivedLenght, int slotType)
        {
            bool result = default;
            return result;
        }

        public virtual bool ExecuteCommandDirect(string frame, byte[] resultBuffer, int slotType, ref int receivedLength)
        {
            bool result = default;
            return result;
        }
        /// <summary>
        /// Opens a separate PC/SC context for each call and lists the readers with it. Returns ""
        /// when none are found, including when the listing fails, because the static helper
        /// swallows errors and leaves the list empty. An index outside the list throws
        /// ArgumentOutOfRangeException, as nothing here catches it.
        /// </summary>
        public static string GetReaderName(int ReaderIndex)
        {
            ArrayList readerNames = new ArrayList();
            PcscApi tPCSC = new PcscApi();
            IntPtr laContext = default;
            uint status = PcscApi.SCardEstablishContext(0u, IntPtr.Zero, IntPtr.Zero, ref laContext);
            BaseReader.GetPCSCReaderList(readerNames, laContext);
            bool noReaders = readerNames.Count <= 0;
            string result;
            if (noReaders)
            {
                result = "";
            }
            else
            {
                string readerName = Conversions.ToString(readerNames[ReaderIndex]);
                result = readerName;
            }
            return result;
        }

        /// <summary>
        /// Same listing as GetReaderName but returns every name. An empty list means either no
        /// readers or a failed listing.
        /// </summary>
        public static ArrayList GetReadersList()
        {
            ArrayList readerNames = new ArrayList();
            PcscApi tPCSC = new PcscApi();
            IntPtr laContext = default;
            uint status = PcscApi.SCardEstablishContext(0u, IntPtr.Zero, IntPtr.Zero, ref laContext);
            BaseReader.GetPCSCReaderList(readerNames, laContext);
            return readerNames;
        }

        /// <summary>
        /// Returns true only when SCConnect reports status 0. The finally block refreshes
        /// UpdateButtons whether the connect succeeded, failed or threw. An exception from indexing
        /// mReaderList still propagates, since there is no catch.
        /// </summary>
        public bool ConnectShared()
        {
            bool result;
            try
            {
                if (ReaderIndex < 0)
                {
                    result = false;
                }
                else
                {
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    // Mode argument 2 here, versus 1 in ConnectExclusive; the values pass straight
                    // through to SCConnect.
                    uint status = tReaderObject.SCConnect(2u);
                    if (status == 0u)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
            return result;
        }

        public bool ConnectExclusive()
        {
            bool result;
            try
            {
                if (ReaderIndex < 0)
                {
                    result = false;
                }
                else
                {
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    uint status = tReaderObject.SCConnect(1u);
                    if (status == 0u)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
            return result;
        }

        /// <summary>
        /// Same shape as the connect methods: true on status 0 from SCDisconnect, and UpdateButtons
        /// always runs afterwards.
        /// </summary>
        public bool Disconnect()
        {
            bool result;
            try
            {
                if (ReaderIndex < 0)
                {
                    result = false;
                }
                else
                {
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    uint status = tReaderObject.SCDisconnect();
                    if (status == 0u)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
            return result;
        }

        /// <summary>
        /// Two steps are required, in this order. First the active key is loaded into the reader,
        /// then the sector is authenticated with it. Success needs a zero transport status and the
        /// status bytes 0x90 0x00 (144, 0). Buffers are reset between commands, because
        /// responseLength is updated in place by SCTransmit and must again be the full 260. Any
        /// exception gives false.
        /// </summary>
        public bool Authenticate(byte SectionNumber)
        {
            bool result;
            uint commandLength = 0u;
            uint responseLength = 260u;
            byte[] commandBytes = new byte[260];
            byte[] responseBytes = new byte[260];
            try
            {
                if (ReaderIndex < 0)
                {
                    result = false;
                }
                else
                {
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    string commandText = "";
                    StringBuilder stringBuilder = new StringBuilder();
                    uint transmitStatus = 222u;
                    int sectorNumber = (int)SectionNumber;
                    // m_activeKey is appended as-is, so it must already be spaced hex pairs, as
                    // the ActiveKey setter produces.
                    commandText = Convert.ToString("FF 82 00 60 06 ") + this.m_activeKey;
                    // The return value of HexStringToByteArray is taken as the number of command
                    // bytes to send.
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                    transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                    // Non-short-circuit & evaluates all three tests. The response bytes can always
                    // be read because the buffer is 260 bytes. Only the first two response bytes
                    // are checked.
                    if (transmitStatus == 0u & responseBytes[0] == 144 & responseBytes[1] == 0)
                    {
                        commandLength = 0u;
                        responseLength = 260u;
                        commandBytes = new byte[260];
                        responseBytes = new byte[260];
                        // For sector 5 the text is "FF 86 00 00 05 05  00 06 60 01". The format
                        // already ends in a space and the literal starts with one, so two spaces
                        // appear between those bytes.
                        commandText = "FF 86 00 00 05 " + string.Format("{0:X2} ", sectorNumber) + " 00 06 60 01";
                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                        transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                        if (transmitStatus == 0u & responseBytes[0] == 144 & responseBytes[1] == 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                result = false;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Always returns false; the try body cannot throw.
        /// </summary>
        protected bool ChangeKey()
        {
            bool result;
            try
            {
                result = false;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                result = false;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Loops over indices 0 to 39. For each index it loads the key, then sends a write built
        /// from that index. Indices below 32 use the shorter payload, and 32 and above use the
        /// longer one. An index whose key load fails is skipped. A write that fails ends the loop
        /// with false; otherwise the result reflects the status of the last command sent.
        /// </summary>
        protected bool WriteAll()
        {
            uint commandLength = 0u;
            uint responseLength = 260u;
            byte[] commandBytes = new byte[260];
            byte[] responseBytes = new byte[260];
            bool result;
            try
            {
                if (ReaderIndex < 0)
                {
                    result = false;
                }
                else
                {
                    // No catch here, unlike Authenticate. An indexing or transmit exception
                    // propagates to the caller after the finally block has run.
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    string commandText = "";
                    int writeCount = 0;
                    int lastIndex = 39;
                    StringBuilder stringBuilder = new StringBuilder();
                    uint transmitStatus = 222u;
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        // The key is loaded again on every iteration, before that index's write.
                        commandText = Convert.ToString("FF 82 00 60 06 ") + this.m_activeKey;
                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                        transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                        if (transmitStatus == 0u & responseBytes[0] == 144 & responseBytes[1] == 0)
                        {
                            commandLength = 0u;
                            responseLength = 260u;
                            commandBytes = new byte[260];
                            responseBytes = new byte[260];
                            // The switch at 32 selects which of the two payload literals is sent.
                            // The index itself goes into the command as two hex digits, so i = 10
                            // appears as "0A".
                            if (i < 32)
                            {
                                commandText = "FF D7 00 " + string.Format("{0:X2} ", i) + " 30 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03";
                            }
                            else
                            {
                                commandText = "FF D7 00 " + string.Format("{0:X2} ", i) + " F0 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03 03";
                            }
                            commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                            transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                            // Non-short-circuit | checks all three conditions. Any failure returns
                            // false at once, and the finally block still calls UpdateButtons.
                            if (transmitStatus != 0u | responseBytes[0] != 144 | responseBytes[1] != 0)
                            {
                                result = false;
                                return result;
                            }
                            writeCount++;
                        }
                    }
                    // Only the last transmit status is checked. If the key load at index 39 fails,
                    // the loop ends without a write and the result is false, even when earlier
                    // writes succeeded.
                    if (transmitStatus == 0u)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
            return result;
        }

        /// <summary>
        /// For indices 0 to 15 it loads the key, authenticates the index, reads, and appends the
        /// response as 16-byte hex lines. lastLineIndex + 1 lines are appended, which is 3 lines
        /// (48 bytes) here, because i never reaches 32 with lastIndex = 15. An index whose key
        /// load, authentication or read fails adds nothing. The result is all lines joined, or
        /// empty if the index is negative.
        /// </summary>
        public string ReadAll()
        {
            uint commandLength = 0u;
            uint responseLength = 260u;
            byte[] commandBytes = new byte[260];
            byte[] responseBytes = new byte[260];
            string result;
            try
            {
                if (ReaderIndex < 0)
                {
                    result = string.Empty;
                }
                else
                {
                    // No catch here: exceptions propagate after UpdateButtons runs. Unlike
                    // WriteAll, a failed step inside the loop does not end it early.
                    TReaderObject tReaderObject = (TReaderObject)this.mReaderList[ReaderIndex];
                    string commandText = "";
                    int blockIndex = 0;
                    int blockAddress = 128;
                    int keyLoadCount = 0;
                    int lastIndex = 15;
                    // Starting value of the line count. It is set again below for each index that
                    // loads its key.
                    int lastLineIndex = 2;
                    StringBuilder stringBuilder = new StringBuilder();
                    int indexLoopEnd = lastIndex;
                    for (int i = 0; i <= indexLoopEnd; i++)
                    {
                        commandText = Convert.ToString("FF 82 00 60 06 ") + this.m_activeKey;
                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                        uint transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                        if (transmitStatus == 0u & responseBytes[0] == 144 & responseBytes[1] == 0)
                        {
                            if (i > 31)
                            {
                                blockAddress += 16;
                            }
                            if (i >= 32)
                            {
                                lastLineIndex = 14;
                            }
                            else
                            {
                                lastLineIndex = 2;
                            }
                            commandLength = 0u;
                            responseLength = 260u;
                            commandBytes = new byte[260];
                            responseBytes = new byte[260];
                            // i.ToString("X2") and the {0:X2} format below produce the same two
                            // digits, so for i = 10 both commands carry "0A".
                            commandText = "FF 86 00 00 05 " + i.ToString("X2") + " 00 06 60 01";
                            commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                            transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                            if (transmitStatus == 0u & responseBytes[0] == 144 & responseBytes[1] == 0)
                            {
                                commandLength = 0u;
                                responseLength = 260u;
                                commandBytes = new byte[260];
                                responseBytes = new byte[260];
                                // For i = 3 the read text is "FF B1 00 03  00". The format's
                                // trailing space plus the literal's leading space give two spaces.
                                commandText = "FF B1 00 " + string.Format("{0:X2} ", i) + " 00";
                                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(commandText, commandBytes));
                                transmitStatus = tReaderObject.SCTransmit(commandBytes, responseBytes, commandLength, ref responseLength);
                                // This step checks the status bytes at the end of the reply, using
                                // the updated responseLength. The responseLength >= 2 guard is
                                // evaluated first, so the unsigned subtraction cannot wrap. For a
                                // 50-byte reply, bytes 48 and 49 are read.
                                if (transmitStatus == 0u && responseLength >= 2u && responseBytes[responseLength - 2u] == 144 && responseBytes[responseLength - 1u] == 0)
                                {
                                    int responseOffset = 0;
                                    int lineLoopEnd = lastLineIndex;
                                    for (int j = 0; j <= lineLoopEnd; j++)
                                    {
                                        // Each appended line covers 16 bytes starting at
                                        // responseOffset. With lastLineIndex 2 the offsets are 0,
                                        // 16 and 32.
                                        stringBuilder.AppendLine(TTools.ByteArrayToHexStringSplitter(responseBytes, 16u, responseOffset));
                                        responseOffset += 16;
                                    }
                                }
                            }
                            keyLoadCount++;
                        }
                    }
                    result = stringBuilder.ToString();
                }
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
            return result;
        }

        /// <summary>
        /// Splits the ATR text of the selected reader on spaces and returns the 15th token. This
        /// method changes ReaderIndex when it falls back, so the change persists and later
        /// operations use the other reader.
        /// </summary>
        public virtual string GetCardType()
        {
            string result;
            try
            {
                string[] atrTokens = ((TReaderObject)this.mReaderList[ReaderIndex]).ATR.Split(new char[]
                {
                    ' '
                });
                // One token means the ATR contains no spaces, for example an empty string. Index 0
                // then flips to 1, and any other index flips to 0, before the read is retried.
                if (atrTokens.Length == 1)
                {
                    if (ReaderIndex == 0)
                    {
                        ReaderIndex = 1;
                    }
                    else
                    {
                        ReaderIndex = 0;
                    }
                    atrTokens = ((TReaderObject)this.mReaderList[ReaderIndex]).ATR.Split(new char[]
                    {
                        ' '
                    });
                }
                // Throws IndexOutOfRangeException when the ATR has fewer than 15 tokens, which
                // sends control to the catch below.
                result = atrTokens[14];
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                // The catch also flips the index and tries again. Nothing guards this retry, so a
                // second failure propagates to the caller.
                if (ReaderIndex == 0)
                {
                    ReaderIndex = 1;
                }
                else
                {
                    ReaderIndex = 0;
                }
                string[] atrTokens = ((TReaderObject)this.mReaderList[ReaderIndex]).ATR.Split(new char[]
                {
                    ' '
                });
                result = atrTokens[14];
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Spaces a hex string into pairs, then pads with " 00" up to 16 bytes. For "0102",
        /// byteCount is 2, giving "01 02" followed by fourteen " 00". Longer input is neither
        /// padded nor truncated. Empty input yields sixteen " 00" with a leading space.
        /// </summary>
        protected string formatString(string Data)
        {
            string formatted = "";
            // Math.Round uses banker's rounding, so odd lengths round to the nearest even count.
            // An odd length still throws in the loop below.
            int byteCount = (int)Math.Round((double)Data.Length / 2.0);
            int position = 0;
            int lastIndex = Data.Length - 1;
            for (int i = 0; i <= lastIndex; i++)
            {
                if (i % 2 == 0)
                {
                    formatted = formatted + Data.Substring(position, 2) + " ";
                    position += 2;
                }
            }
            formatted = formatted.Trim();
            if (byteCount < 16)
            {
                int padCount = 16 - byteCount;
                for (int j = 1; j <= padCount; j++)
                {
                    formatted += " 00";
                }
            }
            return formatted;
        }

        /// <summary>
        /// Reads entries under the string keys "0", "1" and so on, up to Count - 1, and
        /// concatenates their spaced hex pairs. For {"0":"AABB","1":"CC"} the result is "AA BB CC
        /// ". Each pair keeps its trailing space and nothing is trimmed. A gap in the keys throws
        /// when the missing entry is dereferenced.
        /// </summary>
        protected string formatString(Hashtable htSectorData)
        {
            string formatted = "";
            int position = 0;
            int lastEntryIndex = htSectorData.Count - 1;
            for (int i = 0; i <= lastEntryIndex; i++)
            {
                // position restarts for each entry, because it indexes into that entry's own
                // string.
                position = 0;
                string entryHex = htSectorData[i.ToString()].ToString();
                int lastCharIndex = entryHex.Length - 1;
                for (int j = 0; j <= lastCharIndex; j++)
                {
                    if (j % 2 == 0)
                    {
                        formatted = formatted + entryHex.Substring(position, 2) + " ";
                        position += 2;
                    }
                }
            }
            return formatted;
        }
        /// <summary>
        /// Sends the PIN bytes decoded from strPin's hex to the card on hMCard. Returns 1 on a
        /// nonzero status, with the status left in lReturn, and 0 on success. The checked cast
        /// throws OverflowException when lLen is outside 0..255.
        /// </summary>
        public virtual int DoPinTest(string strPin, long lLen)
        {
            byte[] ooPinData = HexToBytes(strPin);
            lReturn = ((IntPtr)MCardDeclarations.MCardVerifyPIN(hMCard, 0, ooPinData, checked((byte)lLen))).ToInt64();
            if (lReturn != 0)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Clears the IsinProcess flag set by DoCardTest. The memory-card methods call it on each
        /// failure path that ends the session.
        /// </summary>
        protected void EndMemoryCardProcess()
        {
            IsinProcess = false;
        }
        /// <summary>
        /// Shuts down any MCard context left from an earlier run, then initializes a new one
        /// against the PC/SC context and the selected reader's name. It must run before
        /// MCardConnect, because it sets mMCardContext. An index outside mReaderList throws before
        /// any MCard call is made.
        /// </summary>
        public void DoMCardTest()
        {
            long retVal = 0;
            string strDevice = "";
            TReaderObject aReader = (TReaderObject)mReaderList[ReaderIndex];
            strDevice = System.Convert.ToString(aReader.ReaderName);
            lReturn = ((IntPtr)MCardDeclarations.MCardShutdown(mMCardContext)).ToInt64();
            // The context goes through a long local for the ref parameter and is copied back into
            // the IntPtr field afterwards.
            long contextValue = (long)mMCardContext;
            lReturn = ((IntPtr)MCardDeclarations.MCardInitialize(mPCSCDeviceContext, ref strDevice, ref contextValue, ref retVal)).ToInt64();
            mMCardContext = (IntPtr)contextValue;
            // On failure the new context is shut down and the process flag is cleared. The caller
            // is not told, because this method returns nothing.
            if (lReturn != 0)
            {
                lReturn = ((IntPtr)MCardDeclarations.MCardShutdown(mMCardContext)).ToInt64();
                EndMemoryCardProcess();
                return;
            }
        }
        /// <summary>
        /// Initializes the MCard context, then connects to the card, storing the handle in hMCard.
        /// Returns 1 after shutting the context down if the connect fails, otherwise 0.
        /// </summary>
        public virtual int DoConnectToMemCard()
        {
            DoMCardTest();
            lReturn = ((IntPtr)MCardDeclarations.MCardConnect(mMCardContext, 1, 0, ref hMCard)).ToInt64();
            if (lReturn != 0)
            {
                ((IntPtr)MCardDeclarations.MCardShutdown(mMCardContext)).ToInt64();
                EndMemoryCardProcess();
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Expects hMCard to be connected already. It reads attribute 0, prompts for a PIN when
        /// that attribute is 6, then disconnects and shuts the context down. On a negative index it
        /// returns with IsinProcess still true, because EndMemoryCardProcess is not called on that
        /// path.
        /// </summary>
        protected void DoCardTest()
        {
            try
            {
                IsinProcess = true;
                if (ReaderIndex < 0)
                {
                    return;
                }

                long oltechnology = 0;
                string strpin = "";
                string linPin = "";
                int i = 0;
                i = 1;
                strpin = "";
                // MCardGetAttribLong returns the status and writes the attribute into oltechnology
                // only on success.
                lReturn = MCardGetAttribLong((long)hMCard, 0, ref oltechnology);
                if (lReturn != 0)
                {
                    EndMemoryCardProcess();
                    return;
                }
                if (oltechnology == 6)
                {
                    linPin = Interaction.InputBox("The card is pin-protected. Please enter the pin number.(Should be written on the Demo Card)");
                    // i takes the values 1, 3 and 5, so character pairs (0,1), (2,3) and (4,5)
                    // each become one char worth 16 * high + low. Entering "123456" yields the
                    // chars 0x12, 0x34, 0x56. Fewer than six characters, including an empty reply
                    // to the input box, throws ArgumentOutOfRangeException.
                    for (; i < 7; i += 2)
                        strpin = strpin + System.Convert.ToString(Strings.Chr(16 * ConvertPIN(linPin.Substring(i - 1, 1)) + ConvertPIN(linPin.Substring((i + 1) - 1, 1))));
                    DoPinTest(strpin, 3);
                }
                lReturn = ((IntPtr)MCardDeclarations.MCardDisconnect(hMCard, 0)).ToInt64();
                if (lReturn != 0)
                {
                    EndMemoryCardProcess();
                    return;
                }
                lReturn = MCardDeclarations.MCardShutdown(mMCardContext).ToInt64();
                if (lReturn != 0)
                {
                    EndMemoryCardProcess();
                    return;
                }
                // Lets the Windows Forms message loop run before the five-second Sleep blocks the
                // calling thread.
                Application.DoEvents();
                Application.DoEvents();
                Thread.Sleep(5000);
                EndMemoryCardProcess();
            }
            finally
            {
                this.UpdateButtons(ReaderIndex);
            }
        }
        /// <summary>
        /// Both PINs are decoded from hex. The length 2 is passed for each whatever the strings
        /// contain. Returns 1 on a nonzero MCard status, otherwise 0.
        /// </summary>
        public virtual int DoChangePin(string OldPin, string NewPin)
        {
            byte[] CurrentPinData = HexToBytes(OldPin);
            byte[] NewPinData = HexToBytes(NewPin);
            lReturn = ((IntPtr)MCardDeclarations.MCardChangePIN(hMCard, 0, CurrentPinData, 2, NewPinData, 2)).ToInt64();
            if (lReturn != 0)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Len is passed on by ref, but it is this method's own copy, so any value the call writes
        /// back does not reach the caller.
        /// </summary>
        public int DoWriteProtect(short startIndex, long Len)
        {
            lReturn = ((IntPtr)MCardDeclarations.McardSetMemoryWriteProtection(hMCard, 0, startIndex, ref Len)).ToInt64();
            if (lReturn != 0)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// The byte count is half the hex length, so "A0B1C2" writes 3 bytes starting at
        /// StartingAddress. Any count the call writes back into Length is discarded.
        /// </summary>
        public virtual int DoWriteCard(short StartingAddress, string Data)
        {
            long Length = (long)Math.Round((double)Data.Length / 2.0);
            byte[] Content = HexToBytes(Data);
            lReturn = ((IntPtr)MCardDeclarations.MCardWriteMemory(hMCard, 0, StartingAddress, Content, ref Length)).ToInt64();
            if (lReturn != 0)
            {
                return 1;
            }
            return 0;
        }
        public virtual string DoReadCard(short startIndex, int length)
        {
            long lLen = length;
            // Pre-sizes the receive string to length NUL characters as the buffer for the MCard
            // read.
            string inBuffer = "".PadLeft((int)lLen, '\0');
            lReturn = ((IntPtr)MCardDeclarations.MCardReadMemory(hMCard, 0, startIndex, ref inBuffer, ref lLen)).ToInt64();
            if (lReturn != 0)
            {
                // A failed read returns "", which callers cannot tell apart from a zero-length
                // read.
                return "";
            }
            inBuffer = ConverttoHexFromAscii(inBuffer);
            return inBuffer;
        }
        /// <summary>
        /// Turns each character into its code written as hex. For "A\n" the codes 65 and 10 become
        /// "41" and "0A", giving "410A". The loop is 1-based, so Substring takes a - 1. Empty input
        /// gives "".
        /// </summary>
        protected string ConverttoHexFromAscii(string data)
        {
            int a = 1;
            string strData = "";
            while (a <= data.Length)
            {
                strData += DecimalToHexString(Conversions.ToString(Strings.Asc(data.Substring(a - 1, 1))));
                a += 1;
            }
            return strData;
        }
        /// <summary>
        /// Parses a decimal string and returns it as two-or-more hex digits: "65" gives "41".
        /// Parse errors are written to the console and give "".
        /// </summary>
        protected string DecimalToHexString(string decimalString)
        {
            try
            {
                return int.Parse(decimalString).ToString("X2");
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Console.WriteLine(ex.Message);
                ProjectData.ClearProjectError();
            }
            return string.Empty;
        }
        /// <summary>
        /// Despite the name, the input is Base64. It is decoded and written as dash-separated
        /// uppercase hex, so "AQI=" gives "01-02". Invalid Base64 throws FormatException, because
        /// nothing here catches it.
        /// </summary>
        protected string HexString(string EvalString)
        {
            byte[] decByte = Convert.FromBase64String(EvalString);
            string decstr = Convert.ToString(BitConverter.ToString(decByte));
            return decstr;
        }
        /// <summary>
        /// Returns the MCard status. On a nonzero status, pbAttr is left unchanged. On success,
        /// pbAttr is the attribute byte the card returned in RetStr.
        /// </summary>
        public long MCardGetAttribLong(long hMCardContext, short dwAttrId, ref long pbAttr)
        {
            long MCardGetAttribLong = 0;
            string RetStr = "";
            long lLen = 0;
            // This local hides the lReturn field, so this call does not update the field;
            // DoCardTest stores the returned value itself.
            long lReturn = 0;
            // RetStr is preset to a three-character string and lLen to 1 before it is passed by
            // ref to the attribute call.
            RetStr = Convert.ToString(Convert.ToString(100));
            lLen = 1;
            IntPtr UintPtr = new IntPtr(hMCardContext);
            lReturn = ((IntPtr)MCardDeclarations.MCardGetAttrib(UintPtr, dwAttrId, ref RetStr, ref lLen)).ToInt64();
            if (lReturn != 0)
            {
                MCardGetAttribLong = lReturn;
                return MCardGetAttribLong;
            }
            // Strings.Asc takes the code of the first character of the returned string.
            pbAttr = Strings.Asc(RetStr);
            return MCardGetAttribLong;
        }
        /// <summary>
        /// Maps one hex digit, in either case, to its value, e.g. "c" gives 12. Any other input,
        /// including longer strings or null, gives 0.
        /// </summary>
        protected int ConvertPIN(string Pin)
        {
            int returnVal = 0;
            switch (Pin)
            {
                case "0":
                    returnVal = 0;
                    break;
                case "1":
                    returnVal = 1;
                    break;
                case "2":
                    returnVal = 2;
                    break;
                case "3":
                    returnVal = 3;
                    break;
                case "4":
                    returnVal = 4;
                    break;
                case "5":
                    returnVal = 5;
                    break;
                case "6":
                    returnVal = 6;
                    break;
                case "7":
                    returnVal = 7;
                    break;
                case "8":
                    returnVal = 8;
                    break;
                case "9":
                    returnVal = 9;
                    break;
                case "A":
                case "a":
                    returnVal = 10;
                    break;
                case "B":
                case "b":
                    returnVal = 11;
                    break;
                case "C":
                case "c":
                    returnVal = 12;
                    break;
                case "D":
                case "d":
                    returnVal = 13;
                    break;
                case "E":
                case "e":
                    returnVal = 14;
                    break;
                case "F":
                case "f":
                    returnVal = 15;
                    break;
            }
            return returnVal;
        }
        /// <summary>
        /// Disconnects hMCard and then shuts down the MCard context. If the disconnect fails, the
        /// context is still shut down before 1 is returned. Returns 0 only when both steps report
        /// status 0. Indexing mReaderList throws first if ReaderIndex is out of range.
        /// </summary>
        public virtual int DisconnectSmart()
        {
            TReaderObject atRdr = (TReaderObject)mReaderList[ReaderIndex];
            lReturn = ((IntPtr)MCardDeclarations.MCardDisconnect(hMCard, 0)).ToInt64();
            if (lReturn != 0)
            {
                ((IntPtr)MCardDeclarations.MCardShutdown(mMCardContext)).ToInt64();
                EndMemoryCardProcess();
                return 1;
            }
            lReturn = MCardDeclarations.MCardShutdown(mMCardContext).ToInt64();
            if (lReturn != 0)
            {
                EndMemoryCardProcess();
                return 1;
            }
            return 0;
        }
        protected string ConvertByteArrayToAscii(byte[] bytes)
        {
            // Encoding.ASCII turns each byte above 0x7F into '?'.
            Encoding asciiEncoding = Encoding.ASCII;
            string theString = asciiEncoding.GetString(bytes);
            return theString;
        }
        /// <summary>
        /// Gives undashed uppercase hex: { 0x0A, 0xFF } becomes "0AFF". A null array throws
        /// ArgumentNullException.
        /// </summary>
        protected string ConvertByteArrayToHexString(byte[] bytes)
        {
            string theString = BitConverter.ToString(bytes).Replace("-", "");
            return theString;
        }
        /// <summary>
        /// Adds space-separated hex pairs with no separator before them. "AB" with { 0x01, 0x02 }
        /// gives "AB01 02", so a caller that wants a gap must end existingString with a space.
        /// </summary>
        protected string AppendByteArrayToHexString(string existingString, byte[] byteArray)
        {
            string bytesInHex = string.Join(" ", byteArray.Select(byteValue => byteValue.ToString("X2")));
            return existingString + bytesInHex;
        }

    }
}
