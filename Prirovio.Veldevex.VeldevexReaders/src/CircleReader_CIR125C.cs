/*
 * Talks to a card reader by building command frames as hex text, converting them with
 * TTools.HexStringToByteArray and sending them through the TReaderObject that ReaderIndex selects.
 * The sector and block methods load m_activeKey (FF 82), authenticate a block with key type 60 (FF
 * 86) and then read (FF B0) or update (FF D6) 16-byte blocks, calling UpdateButtons in a finally
 * block on every exit. The memory-card methods build FF B0, FF D0, FF 20 and FF D2 frames and send
 * them through ExecuteCommandDirect, which transmits on slot 1 and copies the reply into the
 * caller's buffer. DoConnectToMemCard opens hMCard, which DisconnectSmart later closes before
 * shutting down mMCardContext.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Holds no fields of its own; the reader list, index, key, memory-card handles and lReturn all
    /// come from the base class.
    /// </summary>
    public class CircleReader_CIR125C : BaseReader
    {
        public CircleReader_CIR125C(int ReaderIndex) : base(ReaderIndex)
        {
        }

        /// <summary>
        /// Returns a sector's blocks as hex strings keyed by block position ("0" upward) together
        /// with three fixed key entries, or null when ReaderIndex is negative, the key load is
        /// rejected or a block's status check fails. Sectors below 32 give 4 entries and later
        /// sectors 16.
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
                // Sector 7 starts at block 7 * 4 = 28 and covers blocks 28 to 31.
                if ((mSA < 32))
                {
                    mBA = mSA * 4;
                    mBN = 3;
                    ht = new Hashtable(3 + mBN + 1);
                }
                else
                {
                    // Sector 34 starts at block 128 + 2 * 16 = 160 and covers blocks 160 to 175.
                    mBA = 128 + (mSA - 32) * 16;
                    mBN = 15;
                    ht = new Hashtable(3 + mBN + 1);
                }

                System.Text.StringBuilder StrResponse = new StringBuilder();
                // Send Data to Reader
                CommandStr = Convert.ToString("FF 82 00 00 06 ") + m_activeKey.Trim();
                // HexStringToByteArray fills Command and returns the byte count, used as the send
                // length.
                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                var ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                // The reader must answer 90 00 to the key load; otherwise the method falls through
                // to return null.
                if ((ret == 0) & Response[0] == 0x90 & Response[1] == 0x00)
                {
                    // SCTransmit writes the reply length into lRespLen, so it is reset to the
                    // buffer size and both buffers are renewed before each exchange.
                    lFEREF = 0;
                    lRespLen = 0x104;
                    Command = new byte[260];
                    Response = new byte[0x104];

                    // Only the sector's first block is authenticated; the reads that follow cover
                    // the whole sector.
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
                        // Each pass reads 16 bytes (Le 10) from the current block; mBA goes up by
                        // one per pass, whether or not that read succeeded.
                        strHex = String.Format("{0:X2} ", mBA).Trim();
                        CommandStr = "FF B0 00 " + strHex + " 10";
                        lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                        ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                        // A pass whose transmit returns nonzero adds no entry for that block.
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

                            // Rewritten on each successful pass, so the table holds one copy of
                            // each.
                            ht["keya2"] = ActiveKey;
                            ht["key2"] = "FF078069";
                            ht["keyb2"] = "FFFFFFFFFFFF";

                            // The key is the pass number as text, so Add never sees a duplicate;
                            // the value is the converted reply with spaces removed.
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
                // Ensures UpdateButtons(ReaderIndex) runs after every return, including the early
                // nulls and any exception.
                base.UpdateButtons(ReaderIndex);
            }
        }

        /// <summary>
        /// Reads the single block BlockNumber: key load, authenticate of that block, then a 16-byte
        /// read. Returns bare hex on success, or an empty string when ReaderIndex is negative or
        /// any step is rejected.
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

                    // Block 12, for instance, becomes "0C" and is used in both the authenticate
                    // and the read frame.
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
                        // The status pair follows the 16 data bytes, hence the check on
                        // Response[16] and Response[17].
                        if (ret == 0 & Response[16] == 0x90 & Response[17] == 0x00)
                        {
                            StrResponse.AppendLine(TTools.ByteArrayToHexString(Response, 16));

                            // Line breaks from AppendLine and any spaces are removed, leaving a
                            // continuous hex string.
                            return StrResponse.ToString().Replace(" ", "").Replace("\r", "").Replace("\n", "");
                        }
                    }
                }
            }
            finally
            {
                base.UpdateButtons(ReaderIndex);
            }

            // Reached when any of the three exchanges is rejected.
            return string.Empty;
        }

        /// <summary>
        /// Updates block BlockNumber with the 16 bytes in BlockData after loading the key and
        /// authenticating that block; true only if every exchange answers 90 00.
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

                    // With block 8 the frame reads "FF 86 00 00 05 01 00 08 60 00".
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
                        // Only a 90 00 reply to the update means the block was written.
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

            // Reached when the authenticate reply is rejected; bool's default is false.
            return default;
        }

        /// <summary>
        /// Writes HtData, formatted by formatString, into the first block of the sector, mBA,
        /// computed as in ReadSector. Returns false when ReaderIndex is negative, the key load is
        /// rejected or the update reply is not 90 00.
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

                    // formatString must return text with at least one space, or LastIndexOf gives
                    // -1 and Remove throws ArgumentOutOfRangeException.
                    tmpStr = formatString(HtData);
                    // remove the extra space at the end of the string
                    tmpStr = tmpStr.Remove(tmpStr.LastIndexOf(' '), 1);
                    // Lc is fixed at 10, so the data has to come to 16 bytes.
                    CommandStr = Convert.ToString("FF D6 00 " + mStrHex + " 10 ") + tmpStr;
                    lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(CommandStr, Command));
                    ret = Reader.SCTransmit(Command, Response, lFEREF, ref lRespLen);
                    // After a successful update control reaches the final return, which tests the
                    // same reply again and gives true.
                    if (!((ret == 0) & (Response[0] == 0x90) & (Response[1] == 0x00)))
                    {
                        return false;
                    }
                }

                // If the key load is rejected, this returns false.
                return ((ret == 0) & (Response[0] == 0x90) & (Response[1] == 0x00)) ? true : false;
            }
            finally
            {
                // Always runs, so every call ends with UpdateButtons(ReaderIndex).
                base.UpdateButtons(ReaderIndex);
            }
        }

        /// <summary>
        /// Passes a raw command from unmanaged memory to SCTransmitByForce on slotType, copies the
        /// reply to resultBuffer and sets receivedLength. Returns false only for a negative
        /// ReaderIndex, and true once the reply has been copied.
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

                // commandLen above 0x10E (270 bytes) makes Marshal.Copy throw, since Command holds
                // only that many.
                Marshal.Copy(command, Command, 0, commandLen);

                var objLog = new LogToFile();
                uint ret = Reader.SCTransmitByForce(Command, Response, Convert.ToUInt32(commandLen), ref lRespLen, slotType);
                // Only the command's header (CLA INS P1 P2 Lc) is logged: its data may be a PIN.
                // The whole 0x10E-byte reply is logged, including the zero padding.
                objLog.WriteToFile("Command : " + BitConverter.ToString(Command, 0, 5));
                string str = BitConverter.ToString(Response);
                objLog.WriteToFile("Output buffer : " + BitConverter.ToString(Response));
                // The reply length from lRespLen sets both receivedLength and the number of bytes
                // copied, so resultBuffer must hold at least that many.
                receivedLength = (int)lRespLen;

                Marshal.Copy(Response, 0, resultBuffer, (int)lRespLen);

                return true;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Converts a hex-text frame to bytes, transmits it and copies the reply into resultBuffer;
        /// true when the transmit returns 0. Logs nothing.
        /// </summary>
        public override bool ExecuteCommandDirect(string frame, byte[] resultBuffer, int slotType, ref int receivedLength)
        {
            uint lFEREF = 0;
            uint lRespLen = 0x10E;
            var Command = new byte[0x10E];
            var Response = new byte[0x10E];

            bool ret = false;
            try
            {
                if ((ReaderIndex < 0))
                {
                    return false;
                }

                var Reader = (TReaderObject)mReaderList[ReaderIndex];

                lFEREF = Convert.ToUInt32(TTools.HexStringToByteArray(frame, Command));

                // Slot 1 is passed whatever value slotType holds.
                uint r = Reader.SCTransmitByForce(Command, Response, lFEREF, ref lRespLen, 1);
                receivedLength = (int)lRespLen;
                // Exactly resultBuffer.Length bytes are copied from the 270-byte Response, so the
                // caller's buffer chooses how much of the reply it gets and must be no longer than
                // 270.
                Array.Copy(Response, resultBuffer, resultBuffer.Length);
                ret = (r == 0);
            }
            finally
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads memory-card bytes in chunks of at most 64 and joins their hex. endByte is
        /// startIndex + length.
        /// </summary>
        public override string DoReadCard(short startIndex, int length)
        {
            long endByte = startIndex + length;
            bool bRet;
            string strHex = "";
            int nLength = (length < 64 ? length : 64);
            byte[] bAdrInBytes;
            byte[] pbRecvBuffer;
            int precvLength = 0;

            while (startIndex < endByte)
            {
                bAdrInBytes = ConvertToHexBytes(startIndex);
                // Example: startIndex 100 and length 100 reads 64 bytes at 100, then 200 - 164 =
                // 36 bytes at 164.
                if (nLength == 64)
                    nLength = (int)((endByte - startIndex) < 64 ? endByte - startIndex : nLength);
                pbRecvBuffer = new byte[(nLength - 1) + 1];
                // The address goes as bAdrInBytes[1] then bAdrInBytes[0], followed by the chunk
                // length as one hex byte.
                bRet = ExecuteCommandDirect("FF B0 " + bAdrInBytes[1].ToString("X2") + " " + bAdrInBytes[0].ToString("X2") + " " + nLength.ToString("X2"), pbRecvBuffer, 1, ref precvLength);
                if (!bRet)
                    return "";
                strHex = strHex + ConvertByteArrayToHexString(pbRecvBuffer);
                // startIndex is a short, so addresses past 32767 wrap on the cast.
                startIndex = (short)(startIndex + nLength);
            }

            return strHex;
        }

        /// <summary>
        /// Writes the hex in Data to the memory card at StartingAddress in one frame, "FF D0" plus
        /// two address bytes, a length byte and the data; returns 0 when the reply starts 90 00,
        /// else 1.
        /// </summary>
        public override int DoWriteCard(short StartingAddress, string Data)
        {
            // Byte count from the hex length: "AABBCC" gives 3; Math.Round rounds halves to even,
            // so 5 characters also give 2.
            long EndByte = (long)Math.Round(Data.Length / 2d);
            byte[] bAdrInBytes = ConvertToHexBytes(StartingAddress);
            byte[] bSendBuffer = HexToBytes(Data);
            byte[] bRecvBuffer;
            var nStartingAddress = (long)((StartingAddress < EndByte) ? EndByte : StartingAddress + 1);
            bool bRet;
            string strHex = "";
            int precvLength = 0;
            // The receive buffer is as long as the data written, and at least the 2 status bytes.
            bRecvBuffer = new byte[(EndByte < 2 ? 2 : EndByte)];
            // The length is formatted X2, so it fits one byte only for up to 255 data bytes (510
            // hex characters); bAdrInBytes[1] is sent before bAdrInBytes[0].
            string programString = "FF D0 " + bAdrInBytes[1].ToString("X2") + " " + bAdrInBytes[0].ToString("X2") + " " + EndByte.ToString("X2") + " ";
            programString = AppendByteArrayToHexString(programString, bSendBuffer);
            bRet = ExecuteCommandDirect(programString, bRecvBuffer, 1, ref precvLength);
            // A failed transmit or any reply other than 90 00 at the start gives 1.
            if (!bRet || bRecvBuffer[0] != 0x90 || bRecvBuffer[1] != 0x00)
                return 1;
            return 0;
        }

        /// <summary>
        /// Sends the first two bytes of strPin, so it needs at least four hex characters, with lLen
        /// as the frame's length byte and as the reply buffer size. Returns 0 when the whole
        /// buffer's hex reads 90FF in either case, 1 otherwise.
        /// </summary>
        public override int DoPinTest(string strPin, long lLen)
        {
            byte[] bSend = HexToBytes(strPin);

            byte[] bRecvBuffer;
            bRecvBuffer = new byte[(lLen - 1) + 1];
            int recvLength = 0;

            // lLen 2 gives "FF 20 00 00 02" plus the two PIN bytes; lReturn is -1 after a
            // successful transmit and 0 after a failed one, and does not affect the result.
            lReturn = !ExecuteCommandDirect("FF 20 00 00 " + lLen.ToString("X2") + " " + bSend[0].ToString("X2") + " " + bSend[1].ToString("X2"), bRecvBuffer, 1, ref recvLength) ? 0 : -1;
            if (ConvertByteArrayToHexString(bRecvBuffer) == "90FF" | ConvertByteArrayToHexString(bRecvBuffer) == "90ff")
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Puts only NewPin's first two bytes into a fixed FF D2 frame; returns 0 on a 90FF reply
        /// and 1 otherwise.
        /// </summary>
        public override int DoChangePin(string OldPin, string NewPin)
        {
            byte[] bOldPin = HexToBytes(OldPin);
            byte[] bSendBuffer = HexToBytes(NewPin);
            int recvLength = 0;
            byte[] bRecvBuffer = new byte[1 + 1];

            // NewPin must give at least two bytes, or bSendBuffer[1] throws
            // IndexOutOfRangeException.
            lReturn = !ExecuteCommandDirect("FF D2 03 FE 02 " + bSendBuffer[0].ToString("X2") + " " + bSendBuffer[1].ToString("X2"), bRecvBuffer, 1, ref recvLength) ? 0 : -1;
            if (ConvertByteArrayToHexString(bRecvBuffer) == "90FF" | ConvertByteArrayToHexString(bRecvBuffer) == "90ff")
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns token 14 of the current reader's ATR split on spaces. When the ATR has no
        /// spaces, or the first attempt throws, ReaderIndex switches between 0 and 1 and the other
        /// reader's ATR is read; the switched index stays in effect afterwards.
        /// </summary>
        public override string GetCardType()
        {
            string sResult;
            string[] arrResults = null;
            try
            {
                arrResults = ((TReaderObject)mReaderList[ReaderIndex]).ATR.Split(' ');

                // A single token means the ATR text holds no spaces, such as an empty ATR.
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

                sResult = arrResults[14];
            }
            catch (Exception ex)
            {
                // Anything thrown in this retry is not caught and reaches the caller.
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
        /// Runs DoMCardTest, then opens hMCard on mMCardContext. A nonzero connect result shuts the
        /// context down, calls EndMemoryCardProcess and returns 1; 0 means hMCard is ready for
        /// later calls such as DisconnectSmart.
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
        /// Disconnects hMCard and then shuts down mMCardContext, returning 1 at the first nonzero
        /// result and 0 when both succeed.
        /// </summary>
        public override int DisconnectSmart()
        {
            TReaderObject Reader = (TReaderObject)mReaderList[ReaderIndex];

            // A failed disconnect still shuts the context down and runs EndMemoryCardProcess
            // before returning 1.
            lReturn = (int)MCardDeclarations.MCardDisconnect(hMCard, 0);
            if (lReturn != 0)
            {
                MCardDeclarations.MCardShutdown(mMCardContext);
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
    }
}
