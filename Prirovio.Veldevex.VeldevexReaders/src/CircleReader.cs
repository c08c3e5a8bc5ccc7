/*
 * Talks to a card reader by building command frames as hex text, turning them into bytes with
 * TTools.HexStringToByteArray and sending them through the TReaderObject that ReaderIndex picks
 * from mReaderList. The sector and block methods first load m_activeKey into the reader (FF 82),
 * then authenticate a block with key type 60 (FF 86), and then read (FF B0) or update (FF D6)
 * 16-byte blocks, checking for the 90 00 status pair. They call UpdateButtons in a finally block
 * whatever the outcome. The memory-card methods send FF AB frames through ExecuteCommandDirect,
 * which logs each frame's header and copies the reply into the caller's buffer. DoConnectToMemCard
 * fills hMCard, which DisconnectSmart later closes before shutting down mMCardContext.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Declares no fields of its own: the reader list, index, key, memory-card handles and lReturn
    /// it uses are all inherited.
    /// </summary>
    public class CircleReader : BaseReader
    {
        public CircleReader(int ReaderIndex) : base(ReaderIndex)
        {
        }

        /// <summary>
        /// Reads a whole sector and returns its blocks as hex strings keyed "0", "1" and so on,
        /// plus three fixed key entries. Returns null when ReaderIndex is negative, the key load
        /// fails or a block's status check fails. Sectors below 32 have 4 blocks and later ones 16,
        /// which matches the capacity 3 + mBN + 1 given to the Hashtable.
        /// </summary>
        public override Hashtable ReadSector(byte SectionNumber)
        {


            uint lFEREF = 0;
            uint lRespLen = 0x104;
            var Command = new byte[260];
            var Response = new byte[0x104];

            Hashtable ht;
            var objLog = new LogToFile();
            try
            {
                if ((ReaderIndex < 0))
                {
                    return null;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];
                string CommandStr = "";
                int mSA = Convert.ToInt32(SectionNumber);
                int mBA = 0;
                int mBN = 3;
                int mCBN = 0;
                string strHex = "";
                // Address of the sector's first block: sector 5 gives 5 * 4 = 20, so blocks 20 to
                // 23 are read.
                if ((mSA < 32))
                {
                    mBA = mSA * 4;
                    mBN = 3;
                    ht = new Hashtable(3 + mBN + 1);
                }
                else
                {
                    // From sector 32 on, each sector holds 16 blocks after the 128 blocks of
                    // sectors 0 to 31: sector 33 gives 128 + 1 * 16 = 144, so blocks 144 to 159
                    // are read.
                    mBA = 128 + (mSA - 32) * 16;
                    mBN = 15;
                    ht = new Hashtable(3 + mBN + 1);
                }

                System.Text.StringBuilder StrResponse = new StringBuilder();
                // Send Data to Reader
                CommandStr = Convert.ToString("FF 82 00 00 06 ") + m_activeKey.Trim();
                // The byte count written into Command becomes the send length; the frame is "FF 82
                // 00 00 06" followed by the six key bytes taken from m_activeKey.
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                var ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                // The non-short-circuit & evaluates all three tests; the reader must answer 90 00
                // in the first two reply bytes for the read to go on.
                if ((ret == 0) & Response[0] == 0x90 & Response[1] == 0x00)
                {
                    // Fresh zeroed buffers keep bytes of the earlier frame and reply out of the
                    // next exchange, and lRespLen is set back to the buffer size because
                    // SCTransmit writes the reply length through it.
                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];

                    // X2 gives two uppercase hex digits, so block 20 becomes "14"; Trim drops the
                    // space the format adds.
                    strHex = String.Format("{0:X2} ", mBA).Trim();
                    CommandStr = "FF 86 00 00 05 01 00 " + strHex + " 60 00";
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));

                    var Retvalue = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                    var retv = true;
                    // Making a loop to read 64 bytes sector
                    for (int ic = 0, loopTo = mBN; ic <= loopTo; ic++)
                    {
                        lFEREF = 0;
                        lRespLen = 0x104;
                        Command = new byte[260];
                        Response = new byte[0x104];
                        // Each pass reads 16 bytes (Le 10) from block mBA, which advances at the
                        // end of the pass; ic runs from 0 to mBN inclusive, giving 4 or 16 reads.
                        strHex = String.Format("{0:X2} ", mBA).Trim();
                        CommandStr = "FF B0 00 " + strHex + " 10";
                        lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                        ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                        // A block whose transmit returns nonzero adds no entry, yet mBA still
                        // advances, so the table can lack that block's key.
                        if ((ret == 0))
                        {
                            if (!(mSA < 32))
                            {
                                if (!(Response[256] == 0x90) & Response[257] != 0x00)
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                if (!(Response[64] == 0x90) & Response[65] != 0x00)
                                {
                                    return null;
                                }
                            }

                            // These three entries are overwritten on every successful pass, so
                            // each appears once; key A is recorded as ActiveKey.
                            ht["keya2"] = ActiveKey;
                            ht["key2"] = "FF078069";
                            ht["keyb2"] = "FFFFFFFFFFFF";

                            // Keys are the loop counter as text, so Hashtable.Add never meets a
                            // duplicate key; the value is the reply's hex from
                            // TTools.ByteArrayToHexStringSplitter with its spaces removed.
                            ht.Add(ic.ToString().Trim(), TTools.ByteArrayToHexStringSplitter(Response, 16, mCBN).Replace(" ", ""));
                        }

                        mBA += 1;
                    }

                    // send data to user
                    return ht;
                }

                return null;
            }
            finally
            {
                // Runs on every exit, including the early null returns and any exception, so
                // UpdateButtons(ReaderIndex) follows every attempt.
                base.UpdateButtons(ReaderIndex);
            }
        }

        /// <summary>
        /// Reads one block, given directly by BlockNumber, after loading the key and authenticating
        /// that same block. Returns the block as hex with no spaces or line breaks, or an empty
        /// string when ReaderIndex is negative or any of the three steps is rejected.
        /// </summary>
        public override string ReadBlock(byte SectionNumber, byte BlockNumber)
        {
            uint lFEREF = 0;
            uint lRespLen = 0x104;
            var Command = new byte[260];
            var Response = new byte[0x104];

            try
            {
                if ((ReaderIndex < 0))
                {
                    return string.Empty;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                string CommandStr = "";
                int mSA = Convert.ToInt32(SectionNumber);
                string mStrHex = "";
                StringBuilder StrResponse = new StringBuilder();
                bool retVal = true;

                // Send Data to Reader
                CommandStr = Convert.ToString("FF 82 00 00 06 ") + m_activeKey.Trim(); // FF 82 00 00 06 FF FF FF FF FF FF
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                var ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                if (ret == 0 & Response[0] == 0x90 & Response[1] == 0x00)
                {
                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];

                    // The same two-digit block text serves both the authenticate and the read
                    // frame below.
                    mStrHex = String.Format("{0:X2} ", BlockNumber).Trim();
                    CommandStr = "FF 86 00 00 05 01 00 " + mStrHex + " 60 00";
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));

                    ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                    if (ret == 0 & Response[0] == 0x90 & Response[1] == 0x00)
                    {
                        lFEREF = 0;
                        lRespLen = 0x104;
                        Command = new byte[260];
                        Response = new byte[0x104];

                        CommandStr = "FF B0 00 " + mStrHex + " 10";
                        lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                        ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                        // For a 16-byte read the status pair follows the data, so the check looks
                        // at Response[16] and Response[17] instead of the first two bytes.
                        if (ret == 0 & Response[16] == 0x90 & Response[17] == 0x00)
                        {
                            StrResponse.AppendLine(TTools.ByteArrayToHexString(Response, 16));

                            // AppendLine adds a line break and the converter's output may hold
                            // spaces; all are stripped so the caller receives bare hex.
                            return StrResponse.ToString().Replace(" ", "").Replace("\r", "").Replace("\n", "");
                        }
                    }
                }
            }
            finally
            {
                base.UpdateButtons(ReaderIndex);
            }

            // Reached when the key load, the authenticate or the read is not answered as expected.
            return string.Empty;
        }

        /// <summary>
        /// Writes the 16 bytes in BlockData into block BlockNumber after the same key load and
        /// authenticate as ReadBlock; the result is true only when all three steps answer 90 00.
        /// </summary>
        public override bool WriteBlock(byte SectionNumber, int BlockNumber, string BlockData)
        {
            uint lFEREF = 0;
            uint lRespLen = 0x104;
            var Command = new byte[260];
            var Response = new byte[0x104];

            try
            {
                if ((ReaderIndex < 0))
                {
                    return false;
                }
                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                string CommandStr = "";
                int mSA = Convert.ToInt32(SectionNumber);
                StringBuilder StrResponse = new StringBuilder();
                uint ret = 222;

                // Send Data to Reader
                CommandStr = Convert.ToString("FF 82 00 00 06 ") + m_activeKey.Trim();
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                if (ret == 0 & Response[0] == 0x90 & Response[1] == 0x00)
                {
                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];

                    // Block 8, for example, gives the frame "FF 86 00 00 05 01 00 08 60 00".
                    CommandStr = "FF 86 00 00 05 01 00 " + String.Format("{0:X2} ", BlockNumber).Trim() + " 60 00";
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));

                    ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                    if (ret == 0 & Response[0] == 0x90 & Response[1] == 0x00)
                    {
                        lFEREF = 0;
                        lRespLen = 0x104;
                        Command = new byte[260];
                        Response = new byte[0x104];

                        // Frame => FF D6 00 BN LN BD1 BD2 ....... BDN (Where LN=length of BD1...BDN)
                        CommandStr = Convert.ToString("FF D6 00 " + String.Format("{0:X2} ", BlockNumber).Trim() + " 10 ") + formatString(BlockData).Trim();
                        lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                        ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                        // Only a 90 00 answer to the update counts as written.
                        if (ret == 0 & Response[0] == 0x90 & Response[1] == 0x00)
                        {
                            return true;
                        }

                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                base.UpdateButtons(ReaderIndex);
            }

            // Reached when the authenticate step is rejected, since that path has no return of its
            // own; default for bool is false.
            return default;
        }

        /// <summary>
        /// Writes sector data into the sector's first block, mBA, computed as in ReadSector, with
        /// HtData turned into spaced hex by formatString. Returns false when ReaderIndex is
        /// negative, the key load is rejected or the update is not answered with 90 00.
        /// </summary>
        public override bool WriteSection(byte SectionNumber, Hashtable HtData)
        {

            uint lFEREF = 0;
            uint lRespLen = 0x104;
            var Command = new byte[260];
            var Response = new byte[0x104];
            string mStrHex = "";
            try
            {
                if ((ReaderIndex < 0))
                {
                    return false;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                string CommandStr = "";
                StringBuilder StrResponse = new StringBuilder();
                uint ret = 222;
                int mSA = Convert.ToInt32(SectionNumber);
                int mBA = 0;
                if ((mSA < 32))
                {
                    mBA = mSA * 4;
                }
                else
                {
                    mBA = 128 + (mSA - 32) * 16;
                }

                // Send Data to Reader
                CommandStr = Convert.ToString("FF 82 00 00 06 ") + m_activeKey.Trim();
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);

                if ((ret == 0) & (Response[0] == 0x90) & (Response[1] == 0x00))
                {
                    // Send Data to Reader
                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];

                    mStrHex = String.Format("{0:X2} ", mBA).Trim();
                    CommandStr = "FF 86 00 00 05 01 00 " + mStrHex + " 60 00";
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                    ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);

                    bool retVal = true;


                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];
                    // sending the new data
                    string tmpStr = "";

                    // The text must hold at least one space: with none, LastIndexOf returns -1 and
                    // Remove throws ArgumentOutOfRangeException.
                    tmpStr = formatString(HtData);
                    // remove the extra space at the end of the string
                    tmpStr = tmpStr.Remove(tmpStr.LastIndexOf(' '), 1);
                    // Lc is fixed at 10, so the frame announces 16 data bytes and HtData has to
                    // yield that many.
                    CommandStr = Convert.ToString("FF D6 00 " + mStrHex + " 10 ") + tmpStr;
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                    ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                    if (!((ret == 0) & (Response[0] == 0x90) & (Response[1] == 0x00)))
                    {
                        return false;
                    }
                    return true;
                }

                // When the key load fails, this reports false.
                return false;
            }
            finally
            {
                // Called whether the write succeeds, fails or throws.
                base.UpdateButtons(ReaderIndex);
            }
        }

        /// <summary>
        /// Sends a raw command from unmanaged memory to the reader on slotType through
        /// SCTransmitByForce, copies the reply back to resultBuffer and sets receivedLength to its
        /// length. Returns false only when ReaderIndex is negative, and true once the reply has
        /// been copied.
        /// </summary>
        public override bool ExecuteCommand(IntPtr command, ref int commandLen, IntPtr resultBuffer, ref int receivedLength, int slotType)
        {
            uint lFEREF = 0;
            uint lRespLen = 0x10E;
            var Command = new byte[0x10E];
            var Response = new byte[0x10E];


            try
            {
                if ((ReaderIndex < 0))
                {
                    return false;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                // commandLen must not exceed 0x10E (270), the size of Command, or Marshal.Copy
                // throws.
                Marshal.Copy(command, Command, 0, commandLen);

                var objLog = new LogToFile();
                uint ret = Reader.SCTransmitByForce(Command, Response, Convert.ToUInt32(commandLen), ref lRespLen, slotType);
                // Only the command's header (CLA INS P1 P2 Lc) is logged: its data may be a PIN.
                objLog.WriteToFile("Command : " + BitConverter.ToString(Command, 0, 5));
                string str = BitConverter.ToString(Response);
                objLog.WriteToFile("Output buffer : " + BitConverter.ToString(Response));
                // receivedLength gets the reply length SCTransmitByForce wrote into lRespLen, and
                // that many bytes go to resultBuffer, which must have room for them.
                receivedLength = (int)lRespLen;

                Marshal.Copy(Response, 0, resultBuffer, (int)lRespLen);

                return true;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Converts a hex-text frame to bytes, sends it on slotType through SCTransmitByForce and
        /// copies the reply into resultBuffer; true when the transmit returns 0.
        /// </summary>
        public override bool ExecuteCommandDirect(string frame, byte[] resultBuffer, int slotType, ref int receivedLength)
        {
            uint lFEREF = 0;
            uint lRespLen = 0x10E;
            var Command = new byte[0x10E];
            var Response = new byte[0x10E];

            bool ret = false;
            var objLog = new LogToFile();

            try
            {
                if ((ReaderIndex < 0))
                {
                    return false;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                // The byte count from HexStringToByteArray is the send length, so "FF B0 00 14 10"
                // sends 5 bytes.
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(frame, Command));
                // The command's header is logged before sending, so a transmit that throws still
                // leaves it in the log; its data (a PIN for a PIN test or change) is not logged.
                objLog.WriteToFile("Command : " + BitConverter.ToString(Command, 0, 5));
                uint r = Reader.SCTransmitByForce(Command, Response, lFEREF, ref lRespLen, slotType);
                receivedLength = (int)lRespLen;
                // Copies exactly resultBuffer.Length bytes from the 270-byte Response, so the
                // caller's buffer size decides how much of the reply it sees and must not exceed
                // 270; receivedLength still holds the full reply length.
                Array.Copy(Response, resultBuffer, resultBuffer.Length);
                // Only the copied bytes are logged, not the whole Response.
                objLog.WriteToFile("OutPut : " + BitConverter.ToString(resultBuffer));
                ret = (r == 0);
            }
            finally
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads length bytes from a memory card starting at startIndex, in chunks of at most 64,
        /// and returns their hex joined, or "" as soon as one chunk fails. With startIndex 0 and
        /// length 150 it reads 64 bytes at 0, 64 at 64 and then 22 at 128, as the last pass finds
        /// 150 - 128 = 22 left.
        /// </summary>
        public override string DoReadCard(short startIndex, int length)
        {
            long endByte = startIndex + length;
            bool bRet;
            string strHex = "";
            // Requests below 64 bytes go in a single chunk of their own size; nLength is
            // recomputed only while it equals 64.
            int nLength = (length < 64 ? length : 64);
            byte[] bAdrInBytes;
            byte[] pbRecvBuffer;
            int precvLength = 0;

            while (startIndex < endByte)
            {
                bAdrInBytes = ConvertToHexBytes(startIndex);
                if (nLength == 64)
                    nLength = (int)((endByte - startIndex) < 64 ? endByte - startIndex : nLength);
                // The buffer is exactly one chunk long, so ExecuteCommandDirect copies that many
                // reply bytes into it.
                pbRecvBuffer = new byte[(nLength - 1) + 1];
                // bAdrInBytes[1] is sent before bAdrInBytes[0] as the two address bytes, followed
                // by the chunk length as one hex byte; slot 1 is used.
                bRet = ExecuteCommandDirect("FF AB 01 01 04 0E " + bAdrInBytes[1].ToString("X2") + " " + bAdrInBytes[0].ToString("X2") + " " + nLength.ToString("X2"), pbRecvBuffer, 1, ref precvLength);
                if (!bRet)
                    return "";
                strHex = strHex + ConvertByteArrayToHexString(pbRecvBuffer);
                // startIndex is a short, so an address past 32767 wraps when cast back.
                startIndex = (short)(startIndex + nLength);
            }

            return strHex;
        }

        /// <summary>
        /// Writes Data in frames of at most 252 data bytes. A frame's length byte is data length + 3
        /// for the 33 command byte and two address bytes, so "AABB" gives 05.
        /// </summary>
        public override int DoWriteCard(short StartingAddress, string Data)
        {
            // A frame's one-byte length covers 33, the address and at most 252 data bytes, so
            // longer data goes in several frames.
            if (Data.Length > 504)
                return DoWriteCard(StartingAddress, Data.Substring(0, 504)) | DoWriteCard((short)(StartingAddress + 252), Data.Substring(504));
            // Byte count from the hex length: "AABB" gives 2. Math.Round rounds halves to even, so
            // an odd length of 3 characters gives 2 and 5 also gives 2.
            long EndByte = (long)Math.Round(Data.Length / 2d);
            byte[] bAdrInBytes = ConvertToHexBytes(StartingAddress);
            byte[] bSendBuffer = HexToBytes(Data);
            byte[] bRecvBuffer;
            var nStartingAddress = (long)((StartingAddress < EndByte) ? EndByte : StartingAddress + 1);
            bool bRet;
            string strHex = "";
            int precvLength = 0;
            // At least 2 bytes, so that bRecvBuffer[0] and bRecvBuffer[1] can always be read.
            bRecvBuffer = new byte[(EndByte < 2 ? 2 : EndByte)];
            string programString = "FF AB 01 01 " + (EndByte + 3).ToString("X2") + " 33 " + bAdrInBytes[1].ToString("X2") + " " + bAdrInBytes[0].ToString("X2") + " ";
            programString = AppendByteArrayToHexString(programString, bSendBuffer);
            bRet = ExecuteCommandDirect(programString, bRecvBuffer, 1, ref precvLength);
            // Success needs a reply that begins 90 FF; 0 means written and 1 failed, and the split
            // call above ORs two such results, so it gives 1 if either part fails.
            if (!bRet || bRecvBuffer[0] != 0x90 || bRecvBuffer[1] != 0xFF)
                return 1;
            return 0;
        }

        /// <summary>
        /// Sends the first two bytes of strPin, so strPin needs at least four hex characters, and
        /// returns 0 when the reply's hex reads 90FF in either case, 1 otherwise. lLen sets the
        /// reply buffer size, and the whole buffer is compared, so a match needs a buffer whose hex
        /// is exactly those four characters.
        /// </summary>
        public override int DoPinTest(string strPin, long lLen)
        {
            byte[] bSend = HexToBytes(strPin);

            byte[] bRecvBuffer;
            bRecvBuffer = new byte[(lLen - 1) + 1];
            int recvLength = 0;

            // lReturn becomes -1 when the transmit succeeds and 0 when it fails; the method's own
            // result depends only on the reply bytes.
            lReturn = !ExecuteCommandDirect("FF AB 01 01 03 20 " + bSend[0].ToString("X2") + " " + bSend[1].ToString("X2"), bRecvBuffer, 1, ref recvLength) ? 0 : -1;
            if (ConvertByteArrayToHexString(bRecvBuffer) == "90FF" | ConvertByteArrayToHexString(bRecvBuffer) == "90ff")
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Puts only NewPin's first two bytes into a fixed frame and returns 0 on a 90FF reply, 1
        /// otherwise; NewPin needs at least four hex characters.
        /// </summary>
        public override int DoChangePin(string OldPin, string NewPin)
        {
            byte[] bOldPin = HexToBytes(OldPin);
            byte[] bSendBuffer = HexToBytes(NewPin);
            int recvLength = 0;
            // Two bytes, the length of the status pair that the check compares.
            byte[] bRecvBuffer = new byte[1 + 1];

            lReturn = !ExecuteCommandDirect("FF AB 01 01 05 33 03 FE " + bSendBuffer[0].ToString("X2") + " " + bSendBuffer[1].ToString("X2"), bRecvBuffer, 1, ref recvLength) ? 0 : -1;
            if (ConvertByteArrayToHexString(bRecvBuffer) == "90FF" | ConvertByteArrayToHexString(bRecvBuffer) == "90ff")
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns the fifteenth space-separated token (index 14) of the current reader's ATR text.
        /// If the ATR has no spaces, or anything in the first attempt throws, ReaderIndex switches
        /// between 0 and 1 and the other reader's ATR is used; ReaderIndex keeps that new value for
        /// later calls.
        /// </summary>
        public override string GetCardType()
        {
            string sResult;
            string[] arrResults = null;
            try
            {
                arrResults = ((TReaderObject)mReaderList[ReaderIndex]).ATR.Split(' ');

                if (arrResults.Length == 1)
                {
                    if (ReaderIndex == 0)
                    {
                        ReaderIndex = 1;
                    }
                    else
                    {
                        ReaderIndex = 0;
                    }

                    arrResults = ((TReaderObject)mReaderList[ReaderIndex]).ATR.Split(' ');
                }

                // Fewer than 15 tokens make this throw IndexOutOfRangeException, which sends
                // control to the catch below.
                sResult = arrResults[14];
            }
            catch (Exception ex)
            {
                // A second failure in this block is not caught and reaches the caller.
                if (ReaderIndex == 0)
                {
                    ReaderIndex = 1;
                }
                else
                {
                    ReaderIndex = 0;
                }

                arrResults = ((TReaderObject)mReaderList[ReaderIndex]).ATR.Split(' ');
                sResult = arrResults[14];
            }

            return sResult;
        }

        /// <summary>
        /// Runs DoMCardTest, then connects through mMCardContext and stores the card handle in
        /// hMCard for later calls such as DisconnectSmart. On a nonzero result it shuts the context
        /// down and calls EndMemoryCardProcess before returning 1; 0 means connected.
        /// </summary>
        public override int DoConnectToMemCard()
        {

            DoMCardTest();
            lReturn = (int)MCardDeclarations.MCardConnect(mMCardContext, 1, 0, ref hMCard);
            if (lReturn != 0)
            {
                MCardDeclarations.MCardShutdown(mMCardContext);
                EndMemoryCardProcess();
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Closes hMCard and then shuts down mMCardContext; returns 0 when both succeed and 1 at
        /// the first failure.
        /// </summary>
        public override int DisconnectSmart()
        {
            TReaderObject Reader = (TReaderObject)mReaderList[ReaderIndex];

            // If the disconnect fails, the context is still shut down and EndMemoryCardProcess
            // runs before returning 1.
            lReturn = (int)MCardDeclarations.MCardDisconnect(hMCard, 0);
            if (lReturn != 0)
            {
                MCardDeclarations.MCardShutdown(mMCardContext);
                EndMemoryCardProcess();
                return 1;
            }


            // When the shutdown fails, only EndMemoryCardProcess runs before returning 1.
            lReturn = MCardDeclarations.MCardShutdown(mMCardContext).ToInt64();
            if (lReturn != 0)
            {
                EndMemoryCardProcess();
                return 1;
            }

            return 0;
        }
    }
}
