/*
 * Drives a DCRF card reader for water-meter cards and picks a path by the card generation that
 * BaseReader reports. V7 cards go through Template1Provider and Template2Provider objects keyed by
 * a meter type string. V5 and V6 cards use BaseReader's raw buffer read and an offset-based binary
 * write. When given a non-negative interface index, the constructor creates the BaseReader and
 * marks the instance connected, and the read, write and card-info methods then depend on it.
 * Serial numbers are read by opening a separate device handle with dc_init and closing it with
 * dc_exit before returning. Hex helpers convert between byte arrays and strings with two
 * characters per byte for the V5/V6 write path.
 */
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using System;
using Prirovio.DCRF;
using Prirovio.CardManager.Core.Models;
using System.Collections;
using System.Collections.Generic;
using Prirovio.CardManager.CardReaders.Interface;
using Prirovio.CardManager.Core.Enums.Reader;
using TemplatesProvider.Providers;
using TemplatesProvider.Models;
using DALVAREL.Models;
using System.Linq;
using System.ComponentModel;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    public class DCRFReader : ICardReader, ICommunicate, IReadable, IWritable, Core.Abstractions.IReaderLogger, IState
    {
        #region ICardReader Properties

        public CardReaderType CardReaderType { get; set; } = CardReaderType.Unknown;
        public CardConnectionType CardConnectionType { get; set; } = CardConnectionType.Unkown;
        public byte[] KeyForEncrypt { get; set; } = new byte[16];

        #endregion

        #region IState Properties

        /// <summary>
        /// IsConnected is derived from this value alone, and Connect and Disconnect only set it, so
        /// the state reflects calls made on this object rather than the device itself.
        /// </summary>
        public ReaderState CurrentState { get; set; } = ReaderState.Disconnected;

        public bool  IsConnected => (CurrentState == ReaderState.Connected);


        public bool IsOperationCompleted { get; set; }
        public string CardATR { get; set; }

        #endregion

        #region Private configuration properties
        /// <summary>
        /// Set only by the constructor. InitializeReader reads it once, when the BaseReader is
        /// created, to choose between Contact and Contactless.
        /// </summary>
        private bool _isContactless;

        #endregion

        #region Private members
        /// <summary>
        /// Stays -1 when the constructor gets no index, and in that case the constructor skips
        /// InitReader entirely.
        /// </summary>
        private int _interfaceIndex = -1;
        #endregion

        #region Protected Member
        /// <summary>
        /// Null until InitializeReader creates it. The methods that read cardType or waterCardType
        /// from it need it set; most of them catch the resulting exception and return their default
        /// value.
        /// </summary>
        protected BaseReader baseReader;
        public ushort AreaNo;

        protected List<string> log = null;
        protected CardManagementErrors errorMessage = default(CardManagementErrors);

        public VersionCountry Version_Country = (VersionCountry)2;
        #endregion

        #region Constructor
        /// <summary>
        /// Only a non-negative interfaceIndex stores the settings and initializes the reader. With
        /// the default of -1, baseReader stays null and CardReaderType stays Unknown.
        /// </summary>
        public DCRFReader(int interfaceIndex = -1, bool isContactless = true)
        {
            if (interfaceIndex >= 0)
            {
                _interfaceIndex = interfaceIndex;
                _isContactless = isContactless;
                InitReader();
            }
        }

        public enum MessageCode
        {
            SUCCESS,
            INVALIED_READ,
            INVALIED_WRITE,
            DATA_CORRUPTION,
            CARD_NOT_CONNECTED

        }

        /// <summary>
        /// Each member pairs a numeric meter type code with a two-letter Description; several
        /// members share the same description.
        /// </summary>
        public enum VendorsMetersTypesEnum
        {
            [Description("AS")]
            PrirovioV5 = 10,
            [Description("AS")]
            PrirovioV8 = 11,
            [Description("IS")]
            Iskra_DN25 = 15,
            [Description("MT")]
            Metrotec_DN32 = 16,
            [Description("IS")]
            Iskra_DN40 = 17,
            [Description("EM")]
            Prirovio_DN20 = 18,
            [Description("TG")]
            TMG_DN20 = 19,
            [Description("MT")]
            Metrotec_DN20 = 20,
            [Description("MS")]
            Ma3sara_DN20 = 21,
            [Description("IS")]
            Iskra_DN20 = 22

        }
        /// <summary>
        /// The values 16, 20 and 21 match Metrotec_DN32, Metrotec_DN20 and Ma3sara_DN20 above. Read
        /// checks the parsed meter type against this list to decide whether to fall back to other
        /// reads.
        /// </summary>
        public static int[] metroTecMeters = { 16, 20, 21 };
        #endregion
        

        #region public methods

        /// <summary>
        /// Lookup table for ToHexString, indexed by a nibble from 0 to 15, so the hex output is
        /// always uppercase.
        /// </summary>
        public char[] hexDigits = {       '0', '1', '2', '3', '4', '5', '6', '7',
                                    '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
        #endregion

        #region ICardReader Methods

        /// <summary>
        /// Connect to card reader.
        /// </summary>
        public void Connect()
        {
            // Only the state changes and no device call is made, so IsConnected becomes true at
            // once.
            CurrentState = ReaderState.Connected;
        }

        /// <summary>
        /// Disconnect from card reader.
        /// </summary>
        public void Disconnect()
        {
            CurrentState = ReaderState.Disconnected;
        }


        /// <summary>
        /// Returns the type of the current card reader implements ICardReader.
        /// </summary>
        public CardReaderType GetReaderType()
        { 
            // A fixed value, not queried from the hardware. InitReader passes it to
            // InitializeReader, which stores it in CardReaderType.
            return CardReaderType.ACS4000U;
        }

        /// <summary>
        /// Intializes reader object and connects to it.
        /// </summary>
        /// <param name="cardReaderType">The card reader type to assign when connected.</param>
        private void InitializeReader(CardReaderType cardReaderType)
        {
            // The BaseReader is built once per instance, and later calls reuse it and only repeat
            // the connect step. The connection type is chosen from _isContactless at this point
            // only.
            if (baseReader == null)
            {
                baseReader = new BaseReader(_interfaceIndex);
                if (!_isContactless)
                {
                    CardConnectionType = CardConnectionType.Contact;
                }
                else
                    CardConnectionType = CardConnectionType.Contactless;
            }
            if (baseReader != null)
            {
                Connect();

                if (IsConnected)
                {
                    // The reader type is recorded only after the state reports connected.
                    CardReaderType = cardReaderType;
                }
                else
                {
                    baseReader = null;
                    CardConnectionType = CardConnectionType.Unkown;
                }
            }

        }

        /// <summary>
        /// Intilaizes the reader for communication.
        /// </summary>
        public void InitReader()
        {

            var cardReaderType = GetReaderType();
            InitializeReader(cardReaderType);
        }

        /// <summary>
        /// Returns the card function code. Only V7 cards are actually read: the checksum object is
        /// read into a buffer and Template2Provider parses it into a CardID and a terminal
        /// configuration. For V5, V6, other types or any exception, the value comes from a freshly
        /// constructed CardID.
        /// </summary>
        public CardFunEnum ReadCardInfo()
        {
            CardID cardID = new CardID();
            MultiMeterExt terminalConfig = new MultiMeterExt();

            byte[] buffer=null;

            try
            {
                // The string form of baseReader.cardType is used as both constructor arguments of
                // both providers.
                string meterType = baseReader.cardType.ToString();
                switch (baseReader.waterCardType)
                {
                    case BaseReader.WaterCardType.V7:
                        Template1Provider providerV7 = new Template1Provider(meterType, meterType);
                        Template2Provider templateProviderV7 = new Template2Provider(meterType, meterType);
                        // 500 bytes are allocated and passed by ref, so the provider may fill or
                        // replace the array.
                        buffer = new byte[500];
                        providerV7.ReadBinary(ref buffer, ObjectExecution.ReadCheckSum.ToString());
                        templateProviderV7.ReadCardInfo(buffer, out cardID, out terminalConfig);

                        break;
                    
                    case BaseReader.WaterCardType.V6:
                        break;
                    case BaseReader.WaterCardType.V5:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
            return (CardFunEnum)cardID.CardFun;
        }

        public string GetCardSN()
        {
            int deviceHandle, retValue;
            char[] hexNumbersArray = new char[128];
            byte maxRL = 0;
            // This handle is opened here, independently of baseReader. Every return path after a
            // successful init calls dc_exit on it first.
            deviceHandle = BaseReader.dc_init(100, 115200);
            if (deviceHandle < 0)
            {
                return null;
            }
            // The setup steps run in this order: config with the byte value of 'A', reset, double
            // hex read, then protocol reset. Any nonzero status closes the handle and returns
            // null.
            short st = BaseReader.dc_config_card(deviceHandle, (Byte)'A');
            if (st != 0)
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }
            st = BaseReader.dc_reset(deviceHandle, 10);
            if (st != 0)
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }
            st = BaseReader.dc_card_double_hex(deviceHandle, (Byte)0, hexNumbersArray);
            if (st != 0)
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }
            byte[] receive = new byte[128];
            // maxRL is written by ref with the length of each response and is reused by every
            // later command. The status checks below read the bytes at maxRL - 1 and maxRL - 2.
            retValue = BaseReader.dc_pro_reset(deviceHandle, ref maxRL, receive);
            if (retValue != 0)
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }
            // The three commands are sent in this order, and each must succeed before the next one
            // is sent. The last one's response is the serial number.
            byte[] cmdselectJ0Ext = {0x00, 0xA4, 0x00,
                 0x00, 0x02, 0x3F, 0x00 };
            byte[] cmddF_4JExt = {0x00, 0xA4, 0x00,
                 0x00, 0x02, 0x30, 0x40    };
            byte[] commandReadExt = {0x80, 0x08, 0x00,
                 0x00, 0x00 };
            /*-----------------------------------------
                Response is 10 byte Serial Number
                of Card.
            ------------------------------------------*/
            byte[] recvBuffExt = new byte[400];
            int iResult;
            byte cApdulLen;
            int i = 0;
            // The buffer is cleared before each command so that bytes from the previous response
            // cannot remain in it.
            for (i = 0; i < 400; i++) recvBuffExt[i] = 0x00;
            cApdulLen = (byte)cmdselectJ0Ext.Length;
            retValue = BaseReader.dc_pro_command(deviceHandle, cApdulLen,
                    cmdselectJ0Ext, ref maxRL, recvBuffExt, 7);
            // A response is accepted only when the command call returns 0 and its last two bytes,
            // at maxRL - 2 and maxRL - 1, are 0x90 and 0x00.
            if ((retValue != 0) || (recvBuffExt[maxRL - 1] != 0x00)
                || (recvBuffExt[maxRL - 2] != 0x90))
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }

            for (i = 0; i < 400; i++) recvBuffExt[i] = 0x00;
            cApdulLen = (byte)cmddF_4JExt.Length;
            retValue = BaseReader.dc_pro_command(deviceHandle, cApdulLen,
                    cmddF_4JExt, ref maxRL, recvBuffExt, 7);
            if ((retValue != 0) || (recvBuffExt[maxRL - 1] != 0x00)
                || (recvBuffExt[maxRL - 2] != 0x90))
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }

            // Only 12 bytes are provided for the final response, and they are zeroed first.
            byte[] recvBuff = new byte[12];
            for (i = 0; i < 12; i++) recvBuff[i] = 0x00;
            cApdulLen = (byte)commandReadExt.Length;
            iResult = BaseReader.dc_pro_command(deviceHandle, cApdulLen,
               commandReadExt, ref maxRL, recvBuff, 7);
            if ((iResult != 0) || (recvBuff[maxRL - 1] != 0x00)
                || (recvBuff[maxRL - 2] != 0x90))
            {
                BaseReader.dc_exit(deviceHandle);
                return null;
            }
            BaseReader.dc_exit(deviceHandle);
            // All 12 buffer bytes are encoded, giving a 24-character uppercase string; for
            // example, a first byte of 0x1A becomes "1A".
            return ToHexString(recvBuff);
        }

        /// <summary>
        /// Returns the card serial read by dc_card. The failures of the config, reset and double
        /// hex steps return -2, -3 and -4, and an exception returns 0. The handle is opened and
        /// closed within the call.
        /// </summary>
        public long GetCardSNV5V8()
        {
            int deviceHandle = -1;
            try
            {
                char[] hexNumbersArray = new char[128];
                byte maxRL = 0;

                deviceHandle = BaseReader.dc_init(100, 115200);
                if (deviceHandle < 0)
                {
                    return 4;
                }
                short st = 0;
                st = BaseReader.dc_config_card(deviceHandle, (Byte)'A');
                if (st != 0)
                {
                    BaseReader.dc_exit(deviceHandle);
                    return -2;

                }
                short StatusResule2 = BaseReader.dc_reset(deviceHandle, 10);
                if (StatusResule2 != 0)
                {
                    BaseReader.dc_exit(deviceHandle);
                    return -3;

                }
                st = BaseReader.dc_card_double_hex(deviceHandle, (Byte)0, hexNumbersArray);
                if (st != 0)
                {
                    BaseReader.dc_exit(deviceHandle);
                    return -4;

                }
                var seralNo = new Int64();
               uint retValue = BaseReader.dc_card(deviceHandle, 0, ref seralNo);
               BaseReader.dc_exit(deviceHandle);
               // Resetting the handle to -1 after dc_exit means the catch block will not close it
               // a second time.
               deviceHandle = -1;
               return seralNo;
            }
            catch (Exception ex)
            {
                if (deviceHandle >= 0)
                {
                    BaseReader.dc_exit(deviceHandle);
                }
                return 0;
            }

        }
        /// <summary>
        /// Builds an ID string for the current card. The string is empty when the card generation
        /// is not V5, V6 or V7, or when an exception occurs, for example while baseReader is null.
        /// </summary>
        public string GetRFIDUniqueIDFrame()
        {

            string frameId = "";
            try
            {
                string strMetorType = baseReader.cardType.ToString();
                switch (baseReader.waterCardType)
                {
                    case BaseReader.WaterCardType.V7:
                        // V7 first tries the ten-step APDU path and falls back to the dc_card
                        // serial when it returns null or an empty string.
                        frameId = GetCardSN();

                        if (string.IsNullOrEmpty(frameId))
                        {
                            frameId = GetCardSNV5V8().ToString();
                        }
                        break;

                    case BaseReader.WaterCardType.V6:
                        // For V5 and V6, the numeric result is turned into a string as it is, so a
                        // status code such as -3 becomes "-3".
                        frameId = GetCardSNV5V8().ToString();
                        break;
                    case BaseReader.WaterCardType.V5:
                        frameId = GetCardSNV5V8().ToString();
                        break;

                    default:
                        break;
                }
            }
            catch
            {

            }
            return frameId;
        }
        /// <summary>
        /// Returns the string form of the reader's card type. It returns "" when reading it throws,
        /// for example while baseReader is null.
        /// </summary>
        public string ReadCardVendor()
        {

            try
            {
                string meterTypeStr = baseReader.cardType.ToString();
                return meterTypeStr;
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// Writes a card image through the path for the card generation. It returns true only when
        /// that path reports success, and false for unknown generations or any exception.
        /// </summary>
        public bool Write(byte[] dataBuffer, string cardType, byte[] SignatureKey, string vendorId = "")
        {
            bool result = false;
            try
            {
                // An empty SignatureKey is replaced by null, so the provider receives either a
                // real key or null.
                if (SignatureKey != null && SignatureKey.Length == 0)
                {
                    SignatureKey = null;
                }
                var checkReset = false;
                string strMetorType = baseReader.cardType.ToString();
                // A non-empty vendorId replaces the reader's meter type as the provider key.
                if (!string.IsNullOrEmpty(vendorId))
                {
                    strMetorType = vendorId;
                }

                switch (baseReader.waterCardType)
                {

                    case BaseReader.WaterCardType.V7:
                        {
                            Template1Provider provider = new Template1Provider(strMetorType, strMetorType);
                            unsafe
                            {
                                // WriteBinary takes a byte pointer, so the managed buffer is
                                // copied into an unmanaged block of the same length and passed by
                                // address.
                                IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataBuffer.Length);
                                System.Runtime.InteropServices.Marshal.Copy(dataBuffer, 0, intPtr, dataBuffer.Length);
                                // A provider return value that converts to false, that is zero,
                                // counts as success; any nonzero value leaves result false.
                                checkReset = !Convert.ToBoolean(provider.WriteBinary((byte*)intPtr, cardType, SignatureKey));
                            }

                            if (checkReset)
                            {
                                result = true;
                            }
                        }
                        break;

                    case BaseReader.WaterCardType.V6:
                        {
                            // V6 and V5 share the same offset-based writer, which applies its own
                            // block layout.
                            checkReset = WriteToCardV5V8(dataBuffer);
                            if (checkReset)
                            {
                                result = true;
                            }

                        }
                        break;
                    case BaseReader.WaterCardType.V5:
                        {
                            checkReset = WriteToCardV5V8(dataBuffer);
                            if (checkReset)
                            {
                                result = true;
                            }

                        }
                        break;

                    default:

                        break;
                }

            }
            catch (Exception ex)
            {
                result = false;

            }

            return result;
        }

        /// <summary>
        /// Reads the raw V5/V6 card buffer through BaseReader and copies exactly 1200 bytes from
        /// the returned pointer into a new managed array.
        /// </summary>
        public byte[] ReadCardBufferV5V8()
        {
            WaterReadCard readCard = new WaterReadCard();
            var tem = BaseReader.ReadCardBuffer(ref readCard);
            byte[] content = new byte[1200];
            System.Runtime.InteropServices.Marshal.Copy(tem, content, 0, 1200);
            return content;

        }

        
        /// <summary>
        /// Lays out the card image as bytes 0-63 at offset 0, then bytes 80 onward, and writes
        /// bytes 64-79 last at offset 64. The hex string has two characters per byte, so 128
        /// characters are 64 bytes. Any failed write makes the return value false.
        /// </summary>
        public bool WriteToCardV5V8(byte[] AllBytes)
        {
            try
            {
                int result = 0;
                // Each byte becomes two uppercase hex characters, so character positions are twice
                // the byte offsets used by Write.
                string data = ToHexString(AllBytes);
               
                // Images over 0x7F80 (32640) bytes are cut to 0xFF00 characters, which is 32640
                // bytes. The last 128-byte block then starts at byte 32512, which keeps every
                // offset passed to Write within Int16 range.
                if (AllBytes.Length > 0x7F80)
                {
                    data = data.Substring(0, 0x0FF00);
                }
                string ecBuffer = "";
                // Fewer than 256 characters means less than one 128-byte block. At 160 characters
                // (80 bytes) or more, the same split as in the first block of the loop applies.
                if (data.Length < 256)
                {
                    if (data.Length >= 160)
                    {
                        ecBuffer = data.Substring(128, 32);
                        result = Write("0", "64", data.Substring(0, 128));
                        result |= Write("80", (data.Length / 2 - 80).ToString(), data.Substring(160));

                    }
                    else
                    {
                        result = Write("0", (data.Length / 2).ToString(), data);
                    }
                }
                else
                {
                    // Worked example: a 200-byte image gives 400 characters. When i is 0, the
                    // block is 256 characters; bytes 64 to 79 are held back, bytes 0 to 63 are
                    // written at 0, and 128/2 - 80 = 48 bytes are written at 80. When i is 256,
                    // the remaining 144 characters, or 72 bytes, are written at offset 128.
                    for (int i = 0; i < data.Length; i += 256)
                    {
                        // Every block is 256 characters except possibly the last, which takes
                        // whatever remains.
                        string block = data.Substring(i, i + 256 > data.Length ? data.Length - i : 256);
                        if (i == 0)
                        {
                            ecBuffer = block.Substring(128, 32);
                            result |= Write("0", "64", block.Substring(0, 128));
                            result |= Write("80", (block.Length / 2 - 80).ToString(), block.Substring(160));

                        }
                        else
                        {
                            // The character index divided by 2 gives the byte offset on the card,
                            // and the block length divided by 2 gives the byte count.
                            result |= Write((i / 2).ToString(), (block.Length / 2).ToString(), block);

                        }
                    }
                }

                // The held-back block is written at offset 64 only when exactly 32 characters,
                // that is 16 bytes, were captured; otherwise the method returns false.
                if ((ecBuffer != null) && (ecBuffer.Length == 32))
                {
                    result |= Write("64", "16", ecBuffer);
                }
                else
                {
                    return false;
                }

                // Each Write result is OR-ed in, so any nonzero return from WriteBinaryArray makes
                // the total nonzero.
                if (result == 0)//Is Done
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }



        }
        /// <summary>
        /// Takes the offset and the length as decimal strings and the data as hex, and returns
        /// WriteBinaryArray's status, where 0 means success.
        /// </summary>
        private int Write(string p1, string le, string data)
        {
            // The offset is split into two bytes. On a little-endian machine, offset 128 (0x0080)
            // gives high 0x00 and low 0x80. Values outside Int16 make Convert.ToInt16 throw.
            byte[] top = BitConverter.GetBytes(Convert.ToInt16(p1));
            byte high = top[1];
            byte low = top[0];
            // Lengths come from blocks of at most 128 bytes, so byte.Parse stays within range.
            byte len = byte.Parse(le);

            return BaseReader.WriteBinaryArray(ToDigitsBytes(data), high, low, len);
        }


        /// <summary>
        /// Parses hex text into bytes, two characters per byte with the high nibble first. An
        /// odd-length string is padded with '0', so "ABC" becomes 0xAB, 0xC0.
        /// </summary>
        public static byte[] ToDigitsBytes(string theHex)
        {
            // The length is rounded up: 3 characters give 1 + 1 = 2 bytes.
            byte[] results = new byte[theHex.Length / 2 + (theHex.Length % 2 > 0 ? 1 : 0)];
            for (int i = 0; i < results.Length; i++)
            {
                char hexCharLeft = theHex[i * 2];
                char hexCharRight;
                if ((i * 2 + 1) < theHex.Length) hexCharRight = theHex[i * 2 + 1];
                else hexCharRight = '0';

                int hexBitsValueLeft = GetHexBitsValue((byte)hexCharLeft);
                int hexBitsValueRight = GetHexBitsValue((byte)hexCharRight);
                results[i] = (byte)((hexBitsValueLeft << 4) + hexBitsValueRight);
            }
            return results;
        }

        /// <summary>
        /// Maps one ASCII hex character to its value: '0' to '9' subtract 48, 'A' to 'F' subtract
        /// 55, and 'a' to 'f' subtract 87, so 'B' (66) and 'b' (98) both give 11. Any other
        /// character gives 0.
        /// </summary>
        public static byte GetHexBitsValue(byte ch)
        {
            byte b = 0;

            if ((ch >= 48) && (ch <= 57)) b = (byte)(ch - 48);

            if ((ch >= 65) && (ch <= 70)) b = (byte)(ch - 55);

            if ((ch >= 97) && (ch <= 102)) b = (byte)(ch - 87);

            return b;

        }

        /// <summary>
        /// Encodes each byte as two characters from hexDigits, high nibble first, so 0x3F becomes
        /// "3F" and an empty array gives "".
        /// </summary>
        public string ToHexString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length * 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }
            return new string(chars);
        }



        /// <summary>
        /// Reads the card buffer through BaseReader and returns the CardType field from the filled
        /// WaterReadCard as a string, or "0" when that throws.
        /// </summary>
        public string GetCardType()
        {

            try
            {
                WaterReadCard read_card = new WaterReadCard();
                var p = BaseReader.ReadCardBuffer(ref read_card);
                return read_card.CardType.ToString();



            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Reads a card buffer whose size and read operation depend on cardType for V7 cards; V5
        /// and V6 return the raw 1200-byte buffer. The result is null for other generations or any
        /// exception.
        /// </summary>
        public byte[] Read(int cardType,string vendor="")
        {

            byte[] bufffer = null;
            try
            {
                // A non-empty vendor replaces the meter type. With cardType 31, this string must
                // parse as an integer, otherwise int.Parse throws and the method returns null.
                string strMetorType = baseReader.cardType.ToString();
                if (!string.IsNullOrEmpty(vendor))
                {
                    strMetorType = vendor;
                }

                switch (baseReader.waterCardType)
                {

                    case BaseReader.WaterCardType.V7:
                        {
                            Template1Provider provider = new Template1Provider(strMetorType, strMetorType);
                            // For V7, cardType 21 reads the zero sector into 50 bytes, 30 reads
                            // the mass check data into 500 bytes, 1 reads the checksum into 20
                            // bytes, and any other value except 31 reads the retrication data into
                            // 300 bytes.
                            if (cardType == 21)
                            {
                                bufffer = new byte[50];
                                provider.ReadBinary(ref bufffer, ObjectExecution.ReadZeroSector.ToString());
                                

                            }
                            else if (cardType == 31)
                            {
                                bufffer = new byte[500];
                                provider.ReadBinary(ref bufffer, ObjectExecution.ReadAllData.ToString());
                                // For the meter types in metroTecMeters, byte 1 must be 0x01 to
                                // keep the full-data read. An all-zero buffer for any meter type
                                // also falls back to the mass check read.
                                if ((metroTecMeters.Contains(int.Parse(strMetorType)) && bufffer[1] != 0x1) || !bufffer.Any(x => x != 0))
                                {
                                    provider.ReadBinary(ref bufffer, ObjectExecution.ReadMassCheckCard.ToString());

                                }
                                // A second fallback, to the retrication read, for the types in
                                // metroTecMeters when byte 1 is neither 0x01 nor 0x03, or when the
                                // buffer is still all zero.
                                if ((metroTecMeters.Contains(int.Parse(strMetorType)) && bufffer[1] != 0x1 && bufffer[1] != 0x3) || !bufffer.Any(x => x != 0))
                                {
                                    provider.ReadBinary(ref bufffer, ObjectExecution.ReadRetrication.ToString());
                                   
                                }

                            }
                            else if (cardType == 30)
                            {
                                bufffer = new byte[500];
                                provider.ReadBinary(ref bufffer, ObjectExecution.ReadMassCheckCard.ToString());

                            }
                            else if (cardType == 1)
                            {
                                bufffer = new byte[20];
                                provider.ReadBinary(ref bufffer, ObjectExecution.ReadCheckSum.ToString());
                            }
                            else
                            {
                                bufffer = new byte[300];
                                provider.ReadBinary(ref bufffer, ObjectExecution.ReadRetrication.ToString());
                            }


                        }
                        break;

                    case BaseReader.WaterCardType.V6:
                        {
                            bufffer = ReadCardBufferV5V8();
                        }
                        break;
                    case BaseReader.WaterCardType.V5:
                        {
                            bufffer = ReadCardBufferV5V8();
                        }
                        break;

                    default:
                        break;
                }



            }
            catch (Exception ex)
            {
                return null;

            }
            return bufffer;
        }
        /// <summary>
        /// Hands back the protected log list and copies the stored error value into the ref
        /// parameter; both keep whatever values the instance holds.
        /// </summary>
        public List<string> GetLog(ref CardManagementErrors errorMsg)
        {
            errorMsg = this.errorMessage;
            return this.log;
        }




        #endregion


        public int Write(byte SectionNumber, int BlockNumber, Hashtable HtData)
        {
            throw new NotImplementedException();
        }

        public bool Write(byte[] dataBuffer)
        {
            throw new NotImplementedException();
        }




        public bool FormatCard(int CardSize)
        {
            throw new NotImplementedException();
        }



        public bool IsNewCard(out string block)
        {
            throw new NotImplementedException();
        }



        public void Write(IEnumerable<ByteBuffer> data, bool convertHexa)
        {
            throw new NotImplementedException();
        }

        int ICardReader.GetCardType(ref int cardType)
        {
            throw new NotImplementedException();
        }

        public string GetName()
        {
            throw new NotImplementedException();
        }

        public Hashtable IReadSectorZero()
        {
            throw new NotImplementedException();
        }

        public void SetCardKey(string cardKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No APDU log is kept, so callers always get null.
        /// </summary>
        public string GetApduLog()
        {
            return null;
        }

        public bool PresentPin(string Pin)
        {
            throw new NotImplementedException();
        }

        public bool ChangePin(string OldPinst, string NewPinst)
        {
            throw new NotImplementedException();
        }

        public Hashtable Read(byte secNo)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// This method and the two below pass straight to the BaseReader instance, which must
        /// already exist, and do not catch exceptions.
        /// </summary>
        public List<WaterReadCard> ReadRetrivalCards(string meterNumber)
        {
            return baseReader.ReadRetrivalCards(meterNumber);
        }

        public bool MakeMassCheckCard(string meterNumber)
        {
            return baseReader.MakeMassCheckCard(meterNumber);
        }

        public bool ClearCard()
        {
            return baseReader.ClearCard();
        }
    }
}
