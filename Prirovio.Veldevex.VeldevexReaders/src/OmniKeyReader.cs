using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Reader driver for the OmniKey model. It loads the key with P1 = 0x20, whereas VeldevexReader
    /// loads it with P1 = 0x00 and P2 = 0x60. It reads a sector block by block.
    /// </summary>
    public class OmniKeyReader : BaseReader
    {
        /// <summary>
        /// ReaderIndex selects the entry in mReaderList. A negative index makes every operation
        /// return its failure value without touching the reader.
        /// </summary>
        public OmniKeyReader(int ReaderIndex) : base(ReaderIndex) { }

        /// <summary>
        /// Loads the active key, authenticates the sector, then reads each block through ReadBlock.
        /// It returns null if the key load fails or ReaderIndex is negative. The result maps
        /// "0".."n" to 32-character hex block strings, plus the fixed entries keya2, key2 and
        /// keyb2.
        /// </summary>
        public override Hashtable ReadSector(byte SectionNumber)
        {
            uint commandLength = 0;
            // The receive length is in/out. It must start at the full buffer size before each
            // transmit, because SCTransmit lowers it to the received byte count.
            uint receivedLength = intBufferSize;
            Byte[] CommandByteArray = new Byte[intBufferSize];
            Byte[] ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0) return null;

                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                int iSelector = SectionNumber;

                // LOAD AUTHENTICATION KEYS
                // FF 82 00 00 06 FF FF FF FF FF FF
                StringBuilder sb = new StringBuilder();

                // The key string is trimmed and appended as hex after the 6-byte length. It must
                // therefore hold exactly six hex bytes, or the APDU length byte no longer matches
                // the data.
                cmd = Convert.ToString($"FF 82 20 00 06 ") + m_activeKey.Trim();
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                uint rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                // check if a success status has been returned
                if (rv == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                {
                    // AUTHENTICATE SECTION

                    commandLength = 0;
                    // Fresh buffers each time, so stale response bytes from the previous command
                    // cannot satisfy the next status check.
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];

                    // The sector number is formatted as two hex digits, so sector 5 gives "05" and
                    // sector 40 gives "28".
                    cmd = "FF 86 00 00 05 " + $"{iSelector:X2} ".Trim() + " 00 06 60 01";    // Authenticate using Key A at Address (3 to 0), device 00 and keyNumber 00
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];
                    string BlockData;
                    int index = 0;
                    int intNoOfBlocks;
                    Hashtable ht;
                    // Sectors below 32 are treated as small, holding blocks 0..2 here. Higher
                    // sectors hold blocks 0..14. The loop bound is inclusive, so it reads
                    // intNoOfBlocks + 1 blocks.
                    if (iSelector < 32)
                    {
                        intNoOfBlocks = 2;
                        ht = new Hashtable(6); // 4 Blocks in each section
                    }
                    else
                    {
                        ht = new Hashtable(19);  // 4 Blocks in each section
                        intNoOfBlocks = 14;
                    }

                    // These three entries are filled with the active key and fixed strings, not
                    // read from the card.
                    ht["keya2"] = ActiveKey;
                    ht["key2"] = "FF078069";
                    ht["keyb2"] = "FFFFFFFFFFFF";

                    for (int i = 0; i <= intNoOfBlocks; i++)   // 4 Blocks in each section
                    {
                        // Block address is sector × 4 + i below sector 32 and 128 + (sector - 32) × 16 + i
                        // from sector 32 on, so sector 5 reads blocks 20, 21 and 22.
                        // For sector 40 and above the value exceeds 255, and Convert.ToByte throws
                        // OverflowException.
                        BlockData = ReadBlock((byte)SectionNumber, Convert.ToByte((iSelector < 32 ? iSelector * 4 : 128 + (iSelector - 32) * 16) + i));

                        // Add throws on a duplicate key. The keys "0".."14" never collide with the
                        // three key entries above.
                        ht.Add(i.ToString(), BlockData);
                        index += 16;
                    }
                    return ht;
                }
                return null;
            }

            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// Loads the key, authenticates the block, then reads 16 bytes with FF B0. On any failure
        /// it returns an empty string, because sb is still empty. Callers therefore cannot tell a
        /// failed read from a blank result except by its length.
        /// </summary>
        public override string ReadBlock(Byte SectionNumber, Byte BlockNumber)
        {
            UInt32 rv, receivedLength = intBufferSize, commandLength = 0;
            Byte[] CommandByteArray = new Byte[intBufferSize], ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                // Returns an empty string rather than null, so callers concatenating the result
                // never see a null.
                if (ReaderIndex < 0) return string.Empty;
                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                int iSelectorSelector = SectionNumber;
                StringBuilder sb = new StringBuilder();
                // LOAD AUTHENTICATION KEYS

                // FF 82 20 00 06 FF FF FF FF FF FF
                cmd = Convert.ToString($"FF 82 20 00 06 ") + m_activeKey;
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                // check if a success status has been returned
                if (rv == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                {
                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];

                    // Authentication is requested for the block number itself, formatted as two
                    // hex digits. Every read repeats the key load and authentication because each
                    // call starts from scratch.
                    cmd = "FF 86 00 00 05 01 00" + $"{BlockNumber:X2} ".Trim() + " 60 00";    // Authenticate using Key A at Address (3 to 0), device 00 and keyNumber 00
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    // check if a success status has been returned
                    if (rv == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                    {
                        commandLength = 0;
                        receivedLength = intBufferSize;
                        CommandByteArray = new Byte[intBufferSize];
                        ReceivedByteArray = new Byte[intBufferSize];

                        // Le = 00 asks for the full block. The response is 16 data bytes followed
                        // by the status word.
                        cmd = $"FF B0 00 {BlockNumber:X2} " + " 00";    // read the block of the above selected section
                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                        rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                        // check if a success status has been returned
                        if (rv == 0 && ReceivedByteArray[16] == 0x90 && ReceivedByteArray[17] == 0x00)
                        {
                            sb.AppendLine(TTools.ByteArrayToHexString(ReceivedByteArray, 0x10));
                            // Spaces and line breaks are stripped, so a successful result is
                            // exactly 32 hex characters.
                            return sb.ToString().Replace(" ", "").Replace("\r", "").Replace("\n", "").Trim();
                        }
                    }
                }
                return sb.ToString();
            }
            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// Writes one 16-byte block. It returns true only when the key load, the authentication and
        /// the FF D6 update all end with 90 00. A negative ReaderIndex returns false.
        /// </summary>
        public override bool WriteBlock(byte SectionNumber, int BlockNumber, string BlockData)
        {
            UInt32 rv, receivedLength = intBufferSize, commandLength = 0;
            Byte[] CommandByteArray = new Byte[intBufferSize], ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0)
                    return false;

                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                int index = 0;

                StringBuilder sb = new StringBuilder();
                // The initial 0xDE is overwritten by the first transmit.
                UInt32 transmitResult = 0xDE;
                // LOAD AUTHENTICATION KEYS

                // FF 82 00 00 06 FF FF FF FF FF FF
                cmd = Convert.ToString($"FF 82 20 00 06 ") + m_activeKey;    // Key Structure =00, Key Number =00
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                // check if a success status has been returned
                if (transmitResult == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                {
                    // Authenticate against the Address register of the data you want to read

                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];

                    // BlockNumber is an int but is formatted as two hex digits. Values above 255
                    // produce three digits and shift every following byte of the APDU.
                    cmd = "FF 86 00 00 05 01 00 " + $"{BlockNumber:X2} " + "60 00";    // Authenticate 8 records starting at Address (3 to 0), device 00 and keyNumber 00 and address to be 60 using key A				
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    // check if a success status has been returned
                    if (transmitResult == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                    {
                        commandLength = 0;
                        receivedLength = intBufferSize;
                        CommandByteArray = new Byte[intBufferSize];
                        ReceivedByteArray = new Byte[intBufferSize];

                        // Lc is fixed at 0x10, so formatString(BlockData) must yield exactly 16
                        // hex bytes. Otherwise the declared length and the data disagree.
                        cmd = Convert.ToString($"FF D6 00 {BlockNumber:X2} " + "10 ") + formatString(BlockData).Trim();

                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                        transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);
                        if (transmitResult == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                            return true;
                        else
                            return false;
                    }
                }
                else
                    return false;

                return false;
            }
            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// Writes several blocks of a sector in one FF D7 command. The data comes from HtData
        /// through formatString, with the last space removed before it is appended.
        /// </summary>
        public override bool WriteSection(byte SectionNumber, Hashtable HtData)
        {
            UInt32 receivedLength = intBufferSize, commandLength = 0;
            Byte[] CommandByteArray = new Byte[intBufferSize], ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0) return false;
                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                StringBuilder sb = new StringBuilder();
                UInt32 transmitResult = 0xDE;
                int iSelector = SectionNumber;

                // LOAD AUTHENTICATION KEYS

                // FF 82 00 00 06 FF FF FF FF FF FF
                cmd = Convert.ToString($"FF 82 20 00 06 ") + m_activeKey;    // Key Structure =00, Key Number =00
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                // check if a success status has been returned
                if (transmitResult == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                {
                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];
                    string BlockData = "";

                    // The data length follows the sector size used in ReadSector. Small sectors
                    // use 0x30 (48 bytes, three blocks) and large sectors use 0xF0 (240 bytes,
                    // fifteen blocks). Both stop short of the sector's last block.
                    if (iSelector < 32)
                    {
                        BlockData = formatString(HtData);
                        // LastIndexOf returns -1 when the formatted string has no space, and
                        // Remove then throws ArgumentOutOfRangeException.
                        BlockData = BlockData.Remove(BlockData.LastIndexOf(' '), 1);    //30 in the last to be sure that no access to sector trailer by mistake
                        cmd = Convert.ToString($"FF D7 00 {iSelector:X2} " + " 30 ") + BlockData;
                    }
                    else
                    {
                        BlockData = formatString(HtData);
                        BlockData = BlockData.Remove(BlockData.LastIndexOf(' '), 1);    //F0 in the last to be sure that no access to sector trailer by mistake
                        cmd = Convert.ToString($"FF D7 00 {iSelector:X2} " + " F0 ") + BlockData;
                    }

                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    if (transmitResult != 0 || ReceivedByteArray[0] != 0x90 || ReceivedByteArray[1] != 0x00)
                        return false;
                }

                // After a write the status word has been checked above; otherwise the result
                // depends only on the transmit return code of the key load.
                if (transmitResult == 0) return true;
                else return false;
            }
            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// Sends one fixed command to the reader; the PIN is not sent, so it is never verified and
        /// the result is 1 (failure), as it is for a reader index below 0.
        /// </summary>
        public override int DoPinTest(string strPin, long lLen)
        {
            UInt32 rv, receivedLength = intBufferSize, commandLength = 0;
            Byte[] CommandByteArray = new Byte[intBufferSize], ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0) return 1;
                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                StringBuilder sb = new StringBuilder();

                // A fixed command string. No part of it depends on strPin or lLen.
                cmd = Convert.ToString("FF 70 07 6B 07 A6 05 A1 03 0C 00 00 00");
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                return 1;
            }
            finally { UpdateButtons(ReaderIndex); }
        }

    }

}
