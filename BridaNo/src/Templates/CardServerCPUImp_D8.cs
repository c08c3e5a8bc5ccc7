/*
 * Drives a contactless CPU card through a card reader by building ISO 7816-4 style command APDUs
 * as hex strings, turning them into bytes and sending each one through CommandData. Open must
 * succeed first: it opens the device, resets the RF field, configures the reader, finds a card and
 * resets its CPU, which also stores the card UID. Reselect repeats only the last two steps. The
 * remaining methods create, select, read and write files and run a 3DES challenge-response. Each
 * returns the card's two-byte status as eCPUErrorCode, LocalParameterError when an argument is
 * rejected locally, or UnKonowError when the reply is missing or the wrong length.
 */
using System;
using System.Collections.Generic;

using BridaNo;

namespace Templates
{
    public class CardServerCPUImp_D8 : CardServerCPU_D8
    {
        /// <summary>
        /// Reader object from M1CardReader_D8.getInstatnce(), taken once in the constructor; every
        /// command, beep, open and close goes through it.
        /// </summary>
        private M1CardReader_D8 mCPUCardReader;
        /// <summary>
        /// Filled by ResetCPU in Open and Reselect and handed out unchanged by GetCardUid.
        /// </summary>
        private uint mCardUid;
        /// <summary>
        /// Largest offset accepted by ReadBinaryFile and WriteBinarysFile; 32767 is the top of a
        /// signed 16-bit value, so the offset fits the two bytes built by Int16ToBytes.
        /// </summary>
        private const int Binary_MaxIndex = 32767;
        /// <summary>
        /// Shared cap on readLen in ReadBinaryFile and on writeData.Length in WriteBinarysFile;
        /// since it is below 256, the length always formats as two hex digits.
        /// </summary>
        private const int Binary_MaxReadLength = 239;


        /// <summary>
        /// Sends one raw APDU and returns the card's whole reply, data followed by status bytes, or
        /// null if the reader call fails; every caller turns null into UnKonowError.
        /// </summary>
        private byte[] CommandData(byte[] sendData)
        {
            byte[] getBytes = null;
            if (mCPUCardReader.CPUCommandLink(sendData, ref getBytes) != eCardReaderErrorCode.Success)
            {
                return null;
            }
            return getBytes;
        }

        #region CPU
        public CardServerCPUImp_D8()
        {
            mCPUCardReader = M1CardReader_D8.getInstatnce();
        }
        #endregion

       #region 命令包
        /// <summary>
        /// Each two-byte array is the CLA and INS header of a command; the methods append P1, P2,
        /// Lc and data as hex text before sending.
        /// </summary>
        private static byte[] AUTHOR_KEY = { 0x00, 0x82 };
        private static byte[] GET_RANDOM = { 0x00, 0x84 };

        private static byte[] SELECT_FILE = { 0x00, 0xA4 };
        private static byte[] READ_RECORDS = { 0x00, 0xB2 };
        private static byte[] WRITE_RECORDS = { 0x00, 0xDC };
        private static byte[] ADD_RECORDS = { 0x00, 0xE2 };

        private static byte[] AUTHOR_PASSWORD = { 0x00, 0x20 };

        /// <summary>
        /// Five-byte arrays are complete commands sent exactly as they are, with no parameters
        /// added.
        /// </summary>
        private static byte[] CLEAR_ALL = { 0x80, 0x0E, 0x00, 0x00, 0x00 };
        private static byte[] ADD_KEY = { 0x80, 0xD4 };

        private static byte[] CREATE_FILE = { 0x80, 0xE0 };

        private static byte[] READ_BINARY = { 0x00, 0xB0 };
        private static byte[] WRITE_BINARY = { 0x00, 0xD6 };
        private static byte[] CLEAR_DF = { 0x80, 0x0E, 0x02, 0x00, 0x00 };

        /// <summary>
        /// GET CHALLENGE with Le 4; AuthorKey expects four random bytes back, followed by the two
        /// status bytes.
        /// </summary>
        private static byte[] GET_FOURRANDOM = { 0x00, 0x84, 0x00, 0x00, 0x04 };


       
        #endregion

        #region 接口实现
        /// <summary>
        /// Builds E2 with P1 00 and P2 04, then Lc, then recordId, the record length and the data.
        /// For example, recordId 0x01 with 3 data bytes gives 00E20004 05 01 03 plus the data, 10
        /// bytes in all. recordData can be at most 253 bytes so that 2 + length still formats as
        /// two hex digits.
        /// </summary>
        public eCPUErrorCode AddRecordInFile(byte recordId,byte[] recordData)
        {
            string ADD_RECORDS_HEX = DataFormatProcessor_D8.BytesToHexString(ADD_RECORDS, true);
            string RollRecord_Mode_Hex = "0004";
            string Data_Length_Hex = (2 + recordData.Length).ToString("X2");
            string RECORD_ID_Hex = recordId.ToString("X2");
            string Record_Length = recordData.Length.ToString("X2");
            string Record_Data = DataFormatProcessor_D8.BytesToHexString(recordData, true);
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(ADD_RECORDS_HEX + RollRecord_Mode_Hex + Data_Length_Hex+ RECORD_ID_Hex + Record_Length+Record_Data, true);
           

            // Any reply other than exactly two status bytes counts as UnKonowError; otherwise the
            // status word is returned, which may signal success or a card-side error.
            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        

        /// <summary>
        /// Runs external authentication. It gets a 4-byte challenge, places it in an 8-byte block
        /// whose last four bytes stay zero, encrypts that block with the 16-byte key through the
        /// reader's TribleDES, and sends 0082 00 keyId 08 followed by the 8 encrypted bytes. keyId
        /// picks the card-side key that the host key must match.
        /// </summary>
        public eCPUErrorCode AuthorKey(byte keyId,byte[] key)
        {
            if (key == null || key.Length != 16)
            {
                return eCPUErrorCode.LocalParameterError;
            }

            byte[] readData = CommandData(GET_FOURRANDOM);
            if (readData == null)
            {
                return eCPUErrorCode.UnKonowError;
            }
            // A full challenge reply is 6 bytes: 4 random bytes and a status word at offset 4. A
            // shorter reply of exactly 2 bytes is read as a status, and a non-success status is
            // passed back. Other short lengths, such as 3 bytes, or a 2-byte success, give
            // UnKonowError because there is no random to use.
            if (readData.Length < 6)
            {
                int status = readData.Length == 2 ? DataFormatProcessor_D8.BytesToInt16(readData, false) : (int)eCPUErrorCode.SUCCESS;
                return status != (int)eCPUErrorCode.SUCCESS ? (eCPUErrorCode)status : eCPUErrorCode.UnKonowError;
            }
            int responseCode = DataFormatProcessor_D8.BytesToInt16(readData, 4, false);
            if (responseCode != (int)eCPUErrorCode.SUCCESS)
            {
                return (eCPUErrorCode)responseCode;
            }
            
            byte[] random = new byte[8];
            Array.Copy(readData, 0, random, 0, 4);
            byte[] encrypt = new byte[8];
            // A failed local encryption is reported as LocalParameterError, not as a card error,
            // and nothing is sent to the card.
            if (mCPUCardReader.TribleDES(key, random, ref encrypt, eDESOperateType.Encryption) != eCardReaderErrorCode.Success)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string AUTHOR_KEY_HEX = "008200";
            string KEY_ID_HEX = keyId.ToString("X2");
            string LEN_HEX = "08";
            byte[] authorKeyCmd = DataFormatProcessor_D8.HexStringToBytes(AUTHOR_KEY_HEX + KEY_ID_HEX + LEN_HEX, true);
            List<byte> lb = new List<byte>();
            lb.AddRange(authorKeyCmd) ;
            lb.AddRange(encrypt);
            byte[] writeData = lb.ToArray();

            readData = CommandData(writeData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        public void Beep_Error()
        {
            mCPUCardReader.Beep_Error();
        }

        public void Beep_OK()
        {
            mCPUCardReader.Beep_OK();
        }

        /// <summary>
        /// Sends CREATE FILE (80E0) with fileId as P1 and P2. The body is 38, size, authority, 95,
        /// reserved and the ASCII name. Lc is measured by converting that body back to bytes. For
        /// name "ABC" with the default reserved value, the body is 1+2+2+1+2+3 = 11 bytes, so Lc is
        /// 0B. reserved must be an even count of hex digits.
        /// </summary>
        public eCPUErrorCode CreateDFFile(byte[] fileId, byte[] fileSize, byte[] addClearAuthority, string fileName, string reserved = "FFFF")
        {
            if (fileId == null || fileSize == null || addClearAuthority == null || fileName == null)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            if (fileId.Length != 2 || fileSize.Length != 2 || addClearAuthority.Length != 2 || fileName.Equals(""))
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string  CREATE_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(CREATE_FILE, true);
            string  FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(fileId, true);
            string FILE_SIZE_HEX = DataFormatProcessor_D8.BytesToHexString(fileSize, true);
            string ADD_CLEAR_AUTHORITY_HEX = DataFormatProcessor_D8.BytesToHexString(addClearAuthority, true);
            string FILE_NAME_HEX = DataFormatProcessor_D8.BytesToHexString(DataFormatProcessor_D8.StringToASCIIBytes(fileName), true);
            string DATA_SRC = "38" + FILE_SIZE_HEX + ADD_CLEAR_AUTHORITY_HEX + "95" + reserved + FILE_NAME_HEX;
            int Length = DataFormatProcessor_D8.HexStringToBytes(DATA_SRC, true).Length;
            string DATA_LEN_HEX = Length.ToString("X2");
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(CREATE_FILE_HEX + FILE_ID_HEX + DATA_LEN_HEX + DATA_SRC, true);

            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Sends the fixed CLEAR_ALL command and returns the card's status word.
        /// </summary>
        public eCPUErrorCode ClearAllCard()
        {
            byte[] readData = CommandData(CLEAR_ALL);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Returns only whether CloseDevice reported success.
        /// </summary>
        public bool Close()
        {
            if (mCPUCardReader.CloseDevice() == eCardReaderErrorCode.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in two steps. It first creates the key file (body 3F, size, 95, AddAut1hority,
        /// FFFF, so Lc is 07) and stops with that status if it is not SUCCESS. Only after that does
        /// it load one key, in the same way as AddKeyInFile. If the create step succeeds and the
        /// key step fails, the file stays on the card without the key.
        /// </summary>
        public eCPUErrorCode CreateKeyFile(byte[] keyFileId,byte[] fileSize,byte AddAut1hority,byte keyId,byte[] authorAndStateCount,byte[] key)
        {
            if (keyFileId == null || fileSize == null || key == null)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            if (keyFileId.Length != 2 || fileSize.Length != 2 || key.Length != 16)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string  CREATE_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(CREATE_FILE, true);
            string FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(keyFileId, true);
            string FILE_SIZE_HEX = DataFormatProcessor_D8.BytesToHexString(fileSize, true);
            string  ADD_CLEAR_AUTHORITY_HEX = AddAut1hority.ToString("X2");
            string DATA_SRC = "3F" + FILE_SIZE_HEX + "95" + ADD_CLEAR_AUTHORITY_HEX + "FFFF";
            int Length = DataFormatProcessor_D8.HexStringToBytes(DATA_SRC, true).Length;
            string DATA_LEN_HEX = Length.ToString("X2");

            byte[] createFile = DataFormatProcessor_D8.HexStringToBytes(CREATE_FILE_HEX + FILE_ID_HEX + DATA_LEN_HEX + DATA_SRC, true);
            byte[] createReadData = CommandData(createFile);
            if (createReadData == null || createReadData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            int responseCode = DataFormatProcessor_D8.BytesToInt16(createReadData, false);
            if (responseCode != (int)eCPUErrorCode.SUCCESS)
            {
                return (eCPUErrorCode)responseCode;
            }

            // The key command is 80D4 01 keyId 15, then 39, authorAndStateCount and the 16 key
            // bytes; this matches AddKeyInFile byte for byte.
            string ADD_KEY_HEX = DataFormatProcessor_D8.BytesToHexString(ADD_KEY, true);
            string ENCRYPTION_KEY_TYPE_HEX = "01";
            string KEY_INDEX_HEX = keyId.ToString("X2");
            string AUTHORITY_HEX = "15";
            string authorAndStateCount_Hex = DataFormatProcessor_D8.BytesToHexString(authorAndStateCount, true);
            string key_hex = DataFormatProcessor_D8.BytesToHexString(key, true);
            string lastData = "39" + authorAndStateCount_Hex + key_hex;
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(ADD_KEY_HEX + ENCRYPTION_KEY_TYPE_HEX + KEY_INDEX_HEX +AUTHORITY_HEX +lastData, true);

            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        

        /// <summary>
        /// Loads a key into the key file that is already selected. Unlike CreateKeyFile, it does
        /// not check the lengths of key or authorAndStateCount, so the caller must pass the same
        /// sizes.
        /// </summary>
        public eCPUErrorCode AddKeyInFile(byte keyId, byte[]authorAndStateCount,byte[] key)
        {
            string ADD_KEY_HEX = DataFormatProcessor_D8.BytesToHexString(ADD_KEY, true);
            string ENCRYPTION_KEY_TYPE_HEX = "01";
            string KEY_INDEX_HEX = keyId.ToString("X2");
            string AUTHORITY_HEX = "15";
            string authorAndStateCount_Hex = DataFormatProcessor_D8.BytesToHexString(authorAndStateCount, true);
            string key_hex = DataFormatProcessor_D8.BytesToHexString(key, true);
            string lastData = "39" + authorAndStateCount_Hex + key_hex;
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(ADD_KEY_HEX + ENCRYPTION_KEY_TYPE_HEX + KEY_INDEX_HEX + AUTHORITY_HEX + lastData, true);
            
            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Body is 2C, size, authority, FFFF, which is always 7 bytes, so Lc is 07.
        /// </summary>
        public eCPUErrorCode CreateRecordFile(byte[] fileId, byte[] fileSize, byte[] readWriteAuthority)
        {
            if (fileId == null || fileSize == null || readWriteAuthority == null)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            if (fileId.Length != 2 || fileSize.Length != 2 || readWriteAuthority.Length != 2)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string CREATE_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(CREATE_FILE, true);
            string FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(fileId, true);
            string FILE_SIZE_HEX = DataFormatProcessor_D8.BytesToHexString(fileSize, true);
            string READ_WRITE_AUTHORITY_HEX = DataFormatProcessor_D8.BytesToHexString(readWriteAuthority, true);
            string DATA_SRC = "2C" + FILE_SIZE_HEX + READ_WRITE_AUTHORITY_HEX + "FFFF";
            int Length = DataFormatProcessor_D8.HexStringToBytes(DATA_SRC, true).Length;
            string DATA_LEN_HEX = Length.ToString("X2");
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(CREATE_FILE_HEX + FILE_ID_HEX + DATA_LEN_HEX + DATA_SRC, true);
            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Each step runs only if the one before it succeeded, and the first failure returns false.
        /// SearchCard fills a 7-byte buffer that is not kept. ResetCPU writes mCardUid, so a
        /// successful Open leaves GetCardUid valid.
        /// </summary>
        public bool Open()
        {
            if (mCPUCardReader.OpenDevice() != eCardReaderErrorCode.Success)
            {
                return false;
            }
            if (mCPUCardReader.Reset_RF() != eCardReaderErrorCode.Success)
            {
                return false;
            }
            if (mCPUCardReader.ConfigCard() != eCardReaderErrorCode.Success)
            {
                return false;
            }
            byte[] cardInfo = new byte[7];
            eCardReaderErrorCode ret = mCPUCardReader.SearchCard(cardInfo);
            if (ret != eCardReaderErrorCode.Success)
            {
                return false;
            }
            ret = mCPUCardReader.ResetCPU(ref mCardUid);
            if (ret != eCardReaderErrorCode.Success)
            {
                return false;
            }
     
            return true;
        }

        /// <summary>
        /// Sends READ RECORD 00B2 with recordId as P1 and P2 00 and no Le. A 2-byte reply that does
        /// not contain 9000 is returned as the status. Otherwise the second reply byte is taken as
        /// the data length, and that many bytes are copied starting at offset 2 into readData.
        /// </summary>
        public eCPUErrorCode ReadRecordFile(byte recordId,ref byte[] readData)
        {
            string READ_RECORDS_HEX = DataFormatProcessor_D8.BytesToHexString(READ_RECORDS, true);
            string RECORD_ID_HEX = recordId.ToString("X2");
            string RECORD_INDEX_HEX = "0000";
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(READ_RECORDS_HEX+RECORD_ID_HEX+RECORD_INDEX_HEX, true);

            byte[] getBytes = CommandData(sendData);
            if (getBytes == null)
            {
                return eCPUErrorCode.UnKonowError;
            }
            // The status test looks for the text 9000 anywhere in the hex of the whole reply, so
            // only exactly-two-byte replies can yield an error code. Longer replies always go on
            // to parsing.
            if (!DataFormatProcessor_D8.BytesToHexString(getBytes, true).Contains("9000") && getBytes.Length == 2)
            {
                return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(getBytes, false);
            }
            int Length = getBytes[1];
            byte[] data = new byte[Length];
            Array.Copy(getBytes, 2, data, 0, Length);
            readData = data;
            return eCPUErrorCode.SUCCESS;
        }

        /// <summary>
        /// Finds the card again and resets its CPU without reopening the device, which also
        /// refreshes mCardUid; Open must already have succeeded.
        /// </summary>
        public bool Reselect()
        {
            byte[] cardInfo = new byte[7];
            eCardReaderErrorCode ret = mCPUCardReader.SearchCard(cardInfo);
            if (ret != eCardReaderErrorCode.Success)
            {
                return false;
            }
            ret = mCPUCardReader.ResetCPU(ref mCardUid);
            if (ret != eCardReaderErrorCode.Success)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Selects by file identifier: 00A4 0000 02 plus the two id bytes. Read, write and key
        /// commands carry no file id, so the target must be selected with this method first.
        /// </summary>
        public eCPUErrorCode SelectFile(byte[] fileId)
        {
            if (fileId == null || fileId.Length != 2)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string SELECT_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(SELECT_FILE, true);
            string SELECT_IDENTITY_HEX = "0000";
            string FILE_SIZE_HEX = "02";
            string FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(fileId, true);
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(SELECT_FILE_HEX + SELECT_IDENTITY_HEX + FILE_SIZE_HEX + FILE_ID_HEX, true);
            
            byte[] getBytes = CommandData(sendData);
            if (getBytes == null)
            {
                return eCPUErrorCode.UnKonowError;
            }
            // Any reply longer than two bytes counts as SUCCESS, whatever it contains; the FCI
            // data the card sends back is not kept.
            if (!DataFormatProcessor_D8.BytesToHexString(getBytes, true).Contains("9000") && getBytes.Length == 2)
            {
                return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(getBytes, false);
            }
            return eCPUErrorCode.SUCCESS;
        }

        /// <summary>
        /// Builds UPDATE RECORD 00DC with recordId as P1 and 00 as P2. The body repeats recordId,
        /// then the record length and the data, so Lc is 2 + length. As in AddRecordInFile,
        /// recordData can be at most 253 bytes.
        /// </summary>
        public eCPUErrorCode UpdateRecordInFile(byte recordId, byte[] recordData)
        {
            string WRITE_RECORDS_HEX = DataFormatProcessor_D8.BytesToHexString(WRITE_RECORDS, true);
            string RECORD_ID_HEX = recordId.ToString("X2");
            string OFFSET_HEX = "00";
            string DATA_LEN = (2 + recordData.Length).ToString("X2");
            string RECORD_ID_HEX2 = recordId.ToString("X2");
            string RECORD_LEN_HEX = recordData.Length.ToString("X2");
            string DATA_HEX = DataFormatProcessor_D8.BytesToHexString(recordData, true);

            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(WRITE_RECORDS_HEX + RECORD_ID_HEX + OFFSET_HEX + DATA_LEN + RECORD_ID_HEX2 + RECORD_LEN_HEX + DATA_HEX, true);

            
            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Same layout as CreateRecordFile but with type byte 28 and trailer FFFA; the body is 7
        /// bytes, so Lc is 07.
        /// </summary>
        public eCPUErrorCode CreateBinaryFile(byte[] fileId, byte[] fileSize, byte[] readWriteAuthority)
        {
            if (fileId == null || fileSize == null || readWriteAuthority == null)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            if (fileId.Length != 2 || fileSize.Length != 2 || readWriteAuthority.Length != 2)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string CREATE_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(CREATE_FILE, true);
            string FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(fileId, true);
            string FILE_SIZE_HEX = DataFormatProcessor_D8.BytesToHexString(fileSize, true);
            string READ_WRITE_AUTHORITY_HEX = DataFormatProcessor_D8.BytesToHexString(readWriteAuthority, true);
            string DATA_SRC = "28" + FILE_SIZE_HEX + READ_WRITE_AUTHORITY_HEX + "FFFA";
            int Length = DataFormatProcessor_D8.HexStringToBytes(DATA_SRC, true).Length;
            string DATA_LEN_HEX = Length.ToString("X2");
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(CREATE_FILE_HEX + FILE_ID_HEX + DATA_LEN_HEX + DATA_SRC, true);
            byte[] readData = CommandData(sendData);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Sends READ BINARY 00B0, where the two bytes from Int16ToBytes for readIndex are P1 and
        /// P2 and readLen is Le. For example, readLen 16 gives Le 10. On success it strips the last
        /// two status bytes and returns the rest, so the array can be shorter than readLen.
        /// </summary>
        public eCPUErrorCode ReadBinaryFile(int readIndex, int readLen, ref byte[] readData)
        {
            if (readIndex > Binary_MaxIndex || readLen > Binary_MaxReadLength)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string READ_BINARY_HEX = DataFormatProcessor_D8.BytesToHexString(READ_BINARY, true);
            byte[] readBytes = null;
            DataFormatProcessor_D8.Int16ToBytes(readIndex, ref readBytes, 0, false);
            string READ_INDEX_HEX = DataFormatProcessor_D8.BytesToHexString(readBytes, true);
            string READ_LEN_HEX = readLen.ToString("X2");
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(READ_BINARY_HEX + READ_INDEX_HEX + READ_LEN_HEX, true);

            byte[] getBytes = CommandData(sendData);
            if (getBytes == null)
            {
                return eCPUErrorCode.UnKonowError;
            }
            if (!DataFormatProcessor_D8.BytesToHexString(getBytes, true).Contains("9000") && getBytes.Length == 2)
            {
                return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(getBytes, false);
            }
            readData = new byte[getBytes.Length - 2];
            Array.Copy(getBytes, 0, readData, 0, getBytes.Length - 2);
            return eCPUErrorCode.SUCCESS;
        }

        /// <summary>
        /// Sends UPDATE BINARY 00D6 with the offset bytes as P1 and P2, then Lc and the data. The
        /// reply must be exactly two bytes, so the later Length == 2 test is always true here, and
        /// any status without 9000 is returned as is.
        /// </summary>
        public eCPUErrorCode WriteBinarysFile(int offset, byte[] writeData)
        {
            if (offset > Binary_MaxIndex || writeData.Length > Binary_MaxReadLength)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string WRITE_BINARY_HEX = DataFormatProcessor_D8.BytesToHexString(WRITE_BINARY, true);
            byte[] readBytes = null;
            DataFormatProcessor_D8.Int16ToBytes(offset, ref readBytes, 0, false);
            string OFFSET_HEX = DataFormatProcessor_D8.BytesToHexString(readBytes, true);
            string WRITE_LEN_HEX = writeData.Length.ToString("X2");
            string WRITE_DATA_HEX = DataFormatProcessor_D8.BytesToHexString(writeData, true);
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(WRITE_BINARY_HEX + OFFSET_HEX + WRITE_LEN_HEX+ WRITE_DATA_HEX, true);

            byte[] getBytes = CommandData(sendData);
            if (getBytes == null || getBytes.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            if (!DataFormatProcessor_D8.BytesToHexString(getBytes, true).Contains("9000") && getBytes.Length == 2)
            {
                return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(getBytes, false);
            }
            return eCPUErrorCode.SUCCESS;
        }

        /// <summary>
        /// Selects by DF name: 00A4 0400, the name length, then the ASCII bytes. For example, a
        /// 14-character name gives Lc 0E. A name that StringToASCIIBytes cannot convert returns
        /// LocalParameterError before anything is sent.
        /// </summary>
        public eCPUErrorCode SelectFile(string fileName)
        {
            if (fileName == null || fileName.Equals(""))
            {
                return eCPUErrorCode.LocalParameterError;
            }
            byte[] fileNameBytes = DataFormatProcessor_D8.StringToASCIIBytes(fileName);

            if (fileNameBytes == null)
            {
                return eCPUErrorCode.LocalParameterError;
            }
            string FILE_ID_HEX = DataFormatProcessor_D8.BytesToHexString(fileNameBytes, true);
            string SELECT_FILE_HEX = DataFormatProcessor_D8.BytesToHexString(SELECT_FILE, true);
            string SELECT_IDENTITY_HEX = "0400";
            string FILE_SIZE_HEX = fileNameBytes.Length.ToString("X2");
            byte[] sendData = DataFormatProcessor_D8.HexStringToBytes(SELECT_FILE_HEX + SELECT_IDENTITY_HEX + FILE_SIZE_HEX + FILE_ID_HEX, true);
            
            byte[] readBytes = CommandData(sendData);
            if (readBytes == null)
            {
                return eCPUErrorCode.UnKonowError;
            }
            if (!DataFormatProcessor_D8.BytesToHexString(readBytes, true).Contains("9000") && readBytes.Length == 2)
            {
                return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readBytes, false);
            }
            return eCPUErrorCode.SUCCESS;
        }

        /// <summary>
        /// Sends the fixed CLEAR_DF command and returns the card's status word.
        /// </summary>
        public eCPUErrorCode DeleteSingleDF()
        {
            byte[] readData = CommandData(CLEAR_DF);
            if (readData == null || readData.Length != 2)
            {
                return eCPUErrorCode.UnKonowError;
            }
            return (eCPUErrorCode)DataFormatProcessor_D8.BytesToInt16(readData, false);
        }

        /// <summary>
        /// Returns the UID stored by the last ResetCPU call; it holds 0 until Open or Reselect has
        /// run it.
        /// </summary>
        public uint GetCardUid()
        {
            return mCardUid;
        }
         #endregion
    }
}
