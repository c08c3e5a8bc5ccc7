using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualBasic.CompilerServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Reader driver for the Veldevex model. It loads the key into slot 0x60 and reads a whole
    /// sector with a single FF B3 command instead of reading block by block.
    /// </summary>
    public class VeldevexReader : BaseReader
    {
        public VeldevexReader(int ReaderIndex) : base(ReaderIndex) { }

        /// <summary>
        /// Loads the key, authenticates the sector, then reads the whole sector in one transmit and
        /// splits the response into 16-byte blocks. It returns null on a failed key load, a
        /// transmit error or a failing status word.
        /// </summary>
        public override Hashtable ReadSector(byte SectionNumber)
        {
            UInt32 commandLength = 0;
            UInt32 receivedLength = intBufferSize;
            Byte[] CommandByteArray = new Byte[intBufferSize];
            Byte[] ResultBuffer = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0) return null;

                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                int iSelector = SectionNumber;

                // LOAD AUTHENTICATION KEYS
                // FF 82 00 00 06 FF FF FF FF FF FF
                StringBuilder sb = new StringBuilder();

                // Key number 0x60 is used for both loading and authentication in this class. The
                // trimmed key must be six hex bytes.
                cmd = Convert.ToString($"FF 82 00 60 06 ") + m_activeKey.Trim();    // Key Structure 00, KeyNumber 60, Read only, KeyLength 06, KeyValue
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                UInt32 rv = ReaderObject.SCTransmit(CommandByteArray, ResultBuffer, commandLength, ref receivedLength);

                // Check if a success status has been returned
                if (rv == 0 && ResultBuffer[0] == 0x90 && ResultBuffer[1] == 0x00)
                {
                    // AUTHENTICATE SECTION

                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ResultBuffer = new Byte[intBufferSize];

                    // Sector number formatted as two hex digits. The authentication result is not
                    // checked before the sector read that follows.
                    cmd = "FF 86 00 00 05 " + $"{iSelector:X2} ".Trim() + " 00 06 60 01";    // Authenticate using Key A at Address (3 to 0), device 00 and keyNumber 00
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    rv = ReaderObject.SCTransmit(CommandByteArray, ResultBuffer, commandLength, ref receivedLength);

                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ResultBuffer = new Byte[intBufferSize];
                    int index = 0;
                    int intNoOfBlocks;

                    Hashtable ht;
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

                    // Fixed entries added alongside the block data. They are not read from the
                    // card.
                    ht["keya2"] = ActiveKey;
                    ht["key2"] = "FF078069";
                    ht["keyb2"] = "FFFFFFFFFFFF";

                    // A single read returns every block of the sector followed by the status word.
                    cmd = "FF B3 00 " + $"{iSelector:X2} ".Trim() + " 00";   // Read Selected Section
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    rv = ReaderObject.SCTransmit(CommandByteArray, ResultBuffer, commandLength, ref receivedLength);
                    if (rv == 0)
                    {
                        if (iSelector < 32)
                        {
                            // The status word follows the data. For a small sector that is 4
                            // blocks × 16 = 64 bytes, so it sits at offsets 64 and 65.
                            if ((ResultBuffer[64] != 0x90) & (ResultBuffer[65] != 0x00))
                                return null;
                        }
                        else
                        {
                            // For a large sector the data is 16 blocks × 16 = 256 bytes, so the
                            // status word sits at offsets 256 and 257.
                            if ((ResultBuffer[256] != 0x90) & (ResultBuffer[257] != 0x00))
                                return null;
                        }

                        // The inclusive bound copies blocks 0..2 or 0..14. The sector's last block
                        // is never put in the table.
                        for (int i = 0; i <= intNoOfBlocks; i++)   // 4 Blocks in each section
                        {
                            // index advances 16 bytes per block, so block 2 is copied from offset
                            // 32. Spaces are removed, leaving 32 hex characters per entry.
                            ht.Add(i.ToString(), TTools.ByteArrayToHexStringSplitter(ResultBuffer, 0x10, index).Replace(" ", ""));
                            index += 16;
                        }
                        return ht;
                    }
                }
                return null;
            }

            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// The same three steps as the OmniKey version, but with this model's key slot. It returns
        /// an empty string on any failure.
        /// </summary>
        public override string ReadBlock(Byte SectionNumber, Byte BlockNumber)
        {
            UInt32 rv, receivedLength = intBufferSize, commandLength = 0;
            Byte[] CommandByteArray = new Byte[intBufferSize], ReceivedByteArray = new Byte[intBufferSize];
            try
            {
                if (ReaderIndex < 0) return string.Empty;
                TReaderObject ReaderObject = (TReaderObject)mReaderList[ReaderIndex];
                string cmd = "";
                int iSelectorSelector = SectionNumber;
                StringBuilder sb = new StringBuilder();
                // LOAD AUTHENTICATION KEYS

                cmd = Convert.ToString($"FF 82 00 60 06 ") + m_activeKey;    // Key Structure =00, Key Number =00
                commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                // check if a success status has been returned
                if (rv == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                {
                    // Authenticate against the Address Location of the data you want to read

                    commandLength = 0;
                    receivedLength = intBufferSize;
                    CommandByteArray = new Byte[intBufferSize];
                    ReceivedByteArray = new Byte[intBufferSize];

                    // Authenticates the block number, formatted as two hex digits, with key 0x60
                    // and key number 01.
                    cmd = "FF 86 00 00 05 " + $"{BlockNumber:X2} ".Trim() + " 00 06 60 01";    // Authenticate 8 records starting at Address (3 to 0), device 00 and keyNumber 00 and address to be 60 using key A				
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    // check if a success status has been returned
                    if (rv == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                    {
                        commandLength = 0;
                        receivedLength = intBufferSize;
                        CommandByteArray = new Byte[intBufferSize];
                        ReceivedByteArray = new Byte[intBufferSize];

                        cmd = $"FF B0 00 {BlockNumber:X2} " + " 00";    // read the block of the above selected section
                        commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                        rv = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                        // check if a success status has been returned
                        if (rv == 0 && ReceivedByteArray[16] == 0x90 && ReceivedByteArray[17] == 0x00)
                        {
                            sb.AppendLine(TTools.ByteArrayToHexString(ReceivedByteArray, 0x10));
                            // Unlike the OmniKey version, this result is not trimmed. Removing
                            // spaces and line breaks already leaves 32 hex characters.
                            return sb.ToString().Replace(" ", "").Replace("\r", "").Replace("\n", "");
                        }
                    }
                }
                return sb.ToString();
            }
            finally { UpdateButtons(ReaderIndex); }
        }

        /// <summary>
        /// Writes one 16-byte block after loading and authenticating. It returns false on any
        /// non-90 00 status.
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
                // Load Authentication Keys

                cmd = Convert.ToString($"FF 82 00 60 06 ") + m_activeKey;    // Key Structure =00, Key Number =00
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

                    // BlockNumber above 255 formats as three hex digits and misaligns the APDU
                    // bytes that follow.
                    cmd = "FF 86 00 00 05 01 00 " + $"{BlockNumber:X2} " + "60 01";    // Authenticate 8 records starting at Address (3 to 0), device 00 and keyNumber 00 and address to be 00 using key A				
                    commandLength = Convert.ToUInt32(TTools.HexStringToByteArray(cmd, CommandByteArray));
                    transmitResult = ReaderObject.SCTransmit(CommandByteArray, ReceivedByteArray, commandLength, ref receivedLength);

                    // check if a success status has been returned
                    if (transmitResult == 0 && ReceivedByteArray[0] == 0x90 && ReceivedByteArray[1] == 0x00)
                    {
                        commandLength = 0;
                        receivedLength = intBufferSize;
                        CommandByteArray = new Byte[intBufferSize];
                        ReceivedByteArray = new Byte[intBufferSize];

                        // Lc 0x10 requires BlockData to format to exactly 16 hex bytes.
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
        /// Multi-block write of a sector with FF D7. The lengths match the block counts ReadSector
        /// returns: 0x30 for three blocks and 0xF0 for fifteen.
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

                // Load Authentication Keys

                cmd = Convert.ToString($"FF 82 00 60 06 ") + m_activeKey;    // Key Structure = 00, Key Number = 00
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

                    if (iSelector < 32)
                    {
                        BlockData = formatString(HtData);
                        // Throws ArgumentOutOfRangeException if the formatted data contains no
                        // space.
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

                // The write's status word is checked above; here only the transmit return code is
                // judged. If the key load fails, its nonzero code makes this return false.
                if (transmitResult == 0) return true;
                else return false;
            }
            finally { UpdateButtons(ReaderIndex); }
        }
    }
}
