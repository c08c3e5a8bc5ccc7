/*
 * Reads, writes and formats sector-based cards through a BaseReader chosen by reader type. A
 * constructor call with a non-negative index, or InitReader, looks up the reader type from SCard's
 * ATR. InitializeReader then builds the matching BaseReader, connects, and keeps the reader only
 * if CurrentState becomes Connected. Sectors 0–31 hold 4 blocks and sectors 32–39 hold 16, and the
 * last block of each carries the keya2, key2 and keyb2 parts. Most operations first set the first
 * key string as the active key and retry once with the all-F key, turning exceptions into null,
 * false or 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prirovio.Veldevex.VeldevexReaders;
using Prirovio.CardManager.Infrastructure;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Models;
using Prirovio.CardManager.Core.Enums.Reader;
using Prirovio.CardManager.CardReaders.Interface;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    public class BaseCardsReader : Core.Abstractions.ICardReader, Core.Abstractions.ICommunicate, Core.Abstractions.IReadable, Core.Abstractions.IWritable, Core.Abstractions.IReaderLogger, IState
    {

        #region Properties
        
        public byte[] KeyForEncrypt { get; set; } = new byte[16]; 
        public virtual CardReaderType CardReaderType { get; set; } = CardReaderType.Unknown;
        public virtual CardConnectionType CardConnectionType { get; set; } = CardConnectionType.Unknown;
        /// <summary>
        /// Set to Connected only by a successful Connect and to Disconnected only by a successful
        /// Disconnect; IsConnected reads nothing else.
        /// </summary>
        public ReaderState CurrentState { get; set; }

        public virtual bool IsConnected
        {
            get 
            { 
                return CurrentState == ReaderState.Connected; 
            }
        }

        public bool IsOperationCompleted { get; set; }
        public string CardATR { get; set; }
        #endregion


        #region Variables

        private bool _isContactless;
        /// <summary>
        /// Passed to every BaseReader constructor. It stays -1 when the constructor gets a negative
        /// index, and GetCardType will still build a reader with that value.
        /// </summary>
        private int _interfaceIndex = -1;
        
        /// <summary>
        /// Null until InitializeReader connects successfully. Most members call it directly, so
        /// they require InitReader to have produced a connected reader first.
        /// </summary>
        public BaseReader baseReader;

        protected List<string> log = null;
        protected CardManagementErrors errorMessage = CardManagementErrors.None;

        #endregion


        #region Constructors
        /// <summary>
        /// A negative index (the default) skips initialisation and leaves baseReader null. A valid
        /// index also records the contactless flag and connects at once through InitReader.
        /// </summary>
        public BaseCardsReader(int interfaceIndex = -1, bool isContactless = true)
        {
            if (interfaceIndex >= 0)
            {
                _interfaceIndex = interfaceIndex;
                _isContactless = isContactless;
                InitReader();
            }
        }

        #endregion


        #region Helpers

        /// <summary>
        /// Does nothing when a reader already exists, so a later InitReader keeps the first reader
        /// even if the reported type has changed. Each case picks the BaseReader class and the
        /// connection type that Connect will use; types or modes without a case leave baseReader
        /// null.
        /// </summary>
        private void InitializeReader(CardReaderType cardReaderType)
        {
            if (baseReader == null)
            {
                switch (cardReaderType)
                {
                    case CardReaderType.Identiv_uTrust_2700:
                        baseReader = new VeldevexReader(_interfaceIndex);
                        // The contact side of this type is driven as a memory card, so Connect
                        // will use DoConnectToMemCard.
                        if (!(_isContactless))
                        {
                            CardConnectionType = CardConnectionType.MemoryCard;
                        }
                        else
                            CardConnectionType = CardConnectionType.Contactless;

                        break;
                    case CardReaderType.OmniKey3x21:
                        // This type is handled only in contactless mode; contact mode leaves no
                        // reader.
                        if (_isContactless)
                        {
                            baseReader = new OmniKeyReader(_interfaceIndex);
                            CardConnectionType = CardConnectionType.Contactless;
                        }
                        else
                        {
                            baseReader = null;
                        }
                        break;
                    case CardReaderType.Circle_CIR315Dual:
                        if (_isContactless)
                        {
                            baseReader = new CircleReader(_interfaceIndex);
                            CardConnectionType = CardConnectionType.Contactless;
                        }
                        else
                        {
                            baseReader = new CircleReader(_interfaceIndex);
                            CardConnectionType = CardConnectionType.Contact;
                        }
                        break;
                    case CardReaderType.Circle_CIR125:
                        // Only contact mode is handled; in contactless mode baseReader stays null
                        // and nothing connects.
                        if (!_isContactless)
                        {
                            baseReader = new CircleReader_CIR125C(_interfaceIndex);

                            CardConnectionType = CardConnectionType.Contact;
                        }
                        break;
                    default:
                        baseReader = null;
                        break;
                }
                
                // Connect runs with the connection type set above. If it does not reach Connected,
                // the reader is dropped and the type reset to Unknown, and CardReaderType keeps
                // its previous value.
                if (baseReader != null)
                { 
                    Connect();
                    if (!(IsConnected))
                    {
                        baseReader = null;
                        CardConnectionType = CardConnectionType.Unknown;
                    }
                    else
                    { 
                        CardReaderType = cardReaderType;
                    }
                }
            }
        }

        /// <summary>
        /// Entry "0" holds block 0 data or a reader status, and a status starting "6982" or
        /// "630000" is treated as an authentication failure. Each case switches the key once and
        /// repeats the read, and a second failure throws. Example: a first read returning "6982…"
        /// retries with the first key string; if that returns "630000…", the all-F key is tried
        /// next. An entry shorter than six characters makes Substring throw.
        /// </summary>
        protected Hashtable ReadSector(byte sector)
        {
            Hashtable hashTable = baseReader.ReadSector(sector);
            if (hashTable["0"].ToString().Substring(0, 4) == "6982")
            {
                SetCardKey("CARD_KEY_PLACEHOLDER");
                hashTable = baseReader.ReadSector(sector);
                if (hashTable["0"].ToString().Substring(0, 4) == "6982")
                    throw new Exception("Security authentication fail in reading card");
            }
            if (hashTable["0"].ToString().Substring(0, 6) == "630000")
            {
                SetCardKey("FFFFFFFFFFFF");
                hashTable = baseReader.ReadSector(sector);
                if (hashTable["0"].ToString().Substring(0, 6) == "630000")
                    throw new Exception("Security authentication fail in reading card");
            }
            return hashTable;
        }

        public string GetApduLog()
        {
            return null;
        }

        /// <summary>
        /// GetReaderType runs first because it sets CardConnectionType from the ATR.
        /// InitializeReader then overrides that type for the reader types it handles before
        /// connecting.
        /// </summary>
        public void InitReader()
        {
            CardReaderType cardReaderType = GetReaderType();
            this.InitializeReader(cardReaderType);
        }
        /// <summary>
        /// Initialises (a no-op when a reader exists), connects if needed and asks the reader for
        /// the card type. It always disconnects in the finally block, and an empty string means no
        /// reader or an exception.
        /// </summary>
        public virtual string GetCardType()
        {
            try
            {
                InitReader();
                if (baseReader != null)
                {
                    if (!(IsConnected))
                    {
                        Connect();
                    }
                    string s = baseReader.GetCardType();
                    return s;
                }
                return "";
            }
            catch (Exception ex)
            {

                return "";
            }

            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Returns Unknown when no readers are listed or SCard gives no ATR. Otherwise it stores
        /// the ATR's connection type and returns its reader type. The reader name is taken from the
        /// list at the ATR's reader index, so an index outside the list throws here.
        /// </summary>
        public CardReaderType GetReaderType()
        {
            ArrayList arrayList = BaseReader.GetReadersList();
            if (arrayList.Count > 0)
            {
                Receiver.DataATR atr = SCard.GetATR();
                if (atr == null || String.IsNullOrEmpty(atr.ATR))
                {
                    return CardReaderType.Unknown;
                }

                atr.ReaderName = arrayList[atr.ReaderIndex].ToString();
                if (atr.ReaderName != arrayList[atr.ReaderIndex].ToString())
                {
                    CardConnectionType = CardConnectionType.Unknown;
                    return CardReaderType.Unknown;
                }
                else
                {

                    CardConnectionType = atr.ConnectionType;
                    return atr.ReaderType;
                }
            }
            else
                return CardReaderType.Unknown;

        }

        /// <summary>
        /// MemoryCard connects through DoConnectToMemCard, where 0 means success; every other type
        /// uses an exclusive connection. A failed attempt leaves CurrentState unchanged rather than
        /// setting Disconnected, and exceptions reach the caller.
        /// </summary>
        public virtual void Connect()
        {

            try
            {
                bool result = false;

                if (CardConnectionType == CardConnectionType.MemoryCard)
                {
                    result = baseReader.DoConnectToMemCard() == 0;
                }
                else if (CardConnectionType == CardConnectionType.Contact)
                {
                    result = baseReader.ConnectExclusive();
                }
                else
                {
                    result = baseReader.ConnectExclusive();
                }

                if (result)
                {
                    CurrentState = ReaderState.Connected;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Acts only when connected. It mirrors Connect's choice: DisconnectSmart, returning 0 on
        /// success, for MemoryCard, and Disconnect otherwise. It swallows every exception, so a
        /// failed disconnect leaves CurrentState at Connected.
        /// </summary>
        public virtual void Disconnect()
        {
            bool result = false;
            try
            {
                if (IsConnected)
                {
                    if (CardConnectionType == CardConnectionType.MemoryCard)
                    {
                        result = baseReader.DisconnectSmart() == 0;
                    }
                    else if (CardConnectionType == CardConnectionType.Contact)
                    {
                        result = baseReader.Disconnect();
                    }
                    else
                    {
                        result = baseReader.Disconnect();
                    }
                    if (result)
                    {
                        CurrentState = ReaderState.Disconnected;
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Takes an exclusive connection before each read whatever CurrentState says. Null means
        /// the connection was refused or ReadSector threw after its key retries.
        /// </summary>
        public Hashtable Read(byte secNo)
        {
            try
            {
                if (baseReader.ConnectExclusive())
                {
                    return ReadSector(secNo);
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 on success and 1 on any failure. BlockNumber indexes the sector's block list
        /// from GetSectorBlocks, whose hex entry HexToDecimal converts to the address passed to
        /// WriteBlock.
        /// </summary>
        public int Write(byte SectionNumber, int BlockNumber, Hashtable HtData)
        {
            try
            {

                if (baseReader.ConnectExclusive())
                {
                    ArrayList blocks = GeneralUtility.GetSectorBlocks(SectionNumber);
                    string block = blocks[BlockNumber].ToString();
                    string data = "";

                    // The last block of a sector (3 in sectors 0–31, 15 from sector 32) is the
                    // concatenation of keya2, key2 and keyb2. Any other block takes the entry
                    // keyed by its number; for example, block 1 uses HtData["1"].
                    if ((SectionNumber < 32 && BlockNumber == 3) || (SectionNumber > 31 && BlockNumber == 15))
                    {
                        data = HtData["keya2"].ToString();
                        data += HtData["key2"].ToString();
                        data += HtData["keyb2"].ToString();
                    }
                    else
                        data = HtData[BlockNumber.ToString()].ToString();


                    if (baseReader.WriteBlock(SectionNumber, GeneralUtility.HexToDecimal(block), data))
                        return 0;
                    else
                        return 1;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                return 1;
            }
        }
        /// <summary>
        /// Normalises block 0 of sector 0 to exactly 20 characters: longer text is cut and shorter
        /// text is padded with '0'. For example, a 32-character block keeps its first 20
        /// characters, and a 16-character one gains four zeros.
        /// </summary>
        public virtual string GetRFIDUniqueIDFrame()
        {
            string sectorZeroBlockZero = ReadWithAllKeys(0)["0"].ToString();
            if (sectorZeroBlockZero.Substring(0, 4) == "6982")
            {
                throw new Exception("Security authentication fail in reading card");
            }
            if (sectorZeroBlockZero.Length > 20)
            {
                sectorZeroBlockZero = sectorZeroBlockZero.Substring(0, 20);
            }else if(sectorZeroBlockZero.Length < 20)
            {
                sectorZeroBlockZero = sectorZeroBlockZero.PadRight(20, '0');
            }
            return sectorZeroBlockZero;
        }

        #region TEMP FIx into Read And Write

        /// <summary>
        /// Starts from the first key string. If ReadSector throws even after its own retries, the
        /// all-F key is set and one more full ReadSector runs, and an exception from that attempt
        /// is not caught.
        /// </summary>
        private Hashtable ReadWithAllKeys(byte sector)
        {
            SetCardKey("CARD_KEY_PLACEHOLDER");
            Hashtable hashTable;
            try
            {
                hashTable = ReadSector(sector);
            }
            catch (Exception ex)
            {
                SetCardKey("FFFFFFFFFFFF");
                hashTable = ReadSector(sector);
            }
            return hashTable;
        }
        #endregion

        /// <summary>
        /// Builds a byte image of the card sector by sector until at least size bytes are
        /// collected, so the result can be longer than size. Each sector adds its data blocks and
        /// then the joined key text of its last block, all converted by ToDigitsBytes.
        /// </summary>
        public virtual byte[] Read(int size, string vendor = "")
        {
            try
            {
                if (!(baseReader.ConnectExclusive()))
                {
                    return null;
                }


                List<Byte> data = new List<Byte>();
                string keyA;
                string key;
                string keyB;
                string fullKey;

                // Sectors 0–31 contribute blocks 0–2 plus the key text. Size is checked only
                // before each sector, so the last sector read is added whole.
                int bloksCount = 3;
                for (int i = 0; i < 32; i++) // Read First 32 Sector
                {
                    if (data.Count >= size)
                    {
                        i = 32;
                        break;
                    }
                    Hashtable hashTable = ReadWithAllKeys((byte)i);

                    for (int j = 0; j < bloksCount; j++)
                    {
                        data.AddRange(hashTable[j.ToString()].ToString().ToDigitsBytes());
                    }

                    // Whitespace is removed from each key part before the three are joined.
                    keyA = hashTable["keya2"].ToString().RemoveWhiteSpaces();
                    key = hashTable["key2"].ToString().RemoveWhiteSpaces();
                    keyB = hashTable["keyb2"].ToString().RemoveWhiteSpaces();
                    fullKey = keyA + key + keyB;
                    data.AddRange(fullKey.ToDigitsBytes());
                }

                // Sectors 32–39 contribute blocks 0–14, and size is checked before each block.
                // After the inner loop breaks, the key text of that sector is still appended.
                bloksCount = 15;
                if (data.Count < size)
                {
                    for (int i = 32; i < 40; i++)
                    {
                        Hashtable hashTable = ReadWithAllKeys((byte)i);
                        for (int j = 0; j < bloksCount; j++)
                        {
                            if (data.Count >= size)
                            {
                                i = 39;
                                break;
                            }
                            data.AddRange(hashTable[j.ToString()].ToString().ToDigitsBytes());
                        }

                        keyA = hashTable["keya2"].ToString().RemoveWhiteSpaces();
                        key = hashTable["key2"].ToString().RemoveWhiteSpaces();
                        keyB = hashTable["keyb2"].ToString().RemoveWhiteSpaces();
                        fullKey = keyA + key + keyB;
                        data.AddRange(fullKey.ToDigitsBytes());
                    }
                }
                return data.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Writes the buffer in 16-byte blocks, following the same layout as Read(int). pos
        /// advances 16 per block, including each sector's last block, so the buffer must carry key
        /// blocks in place. Writing stops at the first block the remaining bytes cannot fill, and
        /// any failed block returns false.
        /// </summary>
        public virtual bool Write(byte[] dataBuffer)
        {
            try
            {
                bool result;
                int pos = 0;
                List<byte> keyByteArray = new List<byte>();
                string newKey = "";
                bool finishWrite = false;

                for (byte sec = 0; sec < 32; sec++)
                {
                    for (byte block = 0; block < 4; block++)
                    {
                        // A partial trailing chunk, such as 10 leftover bytes, is never written;
                        // later sectors hit this check at once.
                        if (dataBuffer.Length < pos + 16)
                        {
                            finishWrite = true;
                            break;
                        }
                        else if (sec == 0 && block == 0)
                        {
                            //Header Block CanNOt be written
                            pos += 16;
                            continue;
                        }
                        else if (sec == 1 && block == 0 && !(this.baseReader is Prirovio.Veldevex.VeldevexReaders.CircleReader))
                        {
                            // For readers other than CircleReader, block 0 of sector 1 is held in
                            // keyByteArray and written only after all other data succeeds. block++
                            // and pos += 16 then move straight on to block 1.
                            keyByteArray = dataBuffer.Skip(pos).Take(16).ToList();

                            string sec1B3 = dataBuffer.Skip(pos + 48).Take(16).ToArray().ToHexString();
                            newKey = sec1B3.Substring(0, 12);
                            block++;
                            pos += 16;
                        }

                        // GetSectorBlocks maps the block index to a hex address string, which
                        // HexToDecimal turns into the address WriteBlock expects.
                        var blocks = GeneralUtility.GetSectorBlocks(sec);
                        var block2 = blocks[block].ToString();
                        var data = dataBuffer.Skip(pos).Take(16).ToArray().ToHexString();

                        // With a CircleReader, the last block is not written but counts as
                        // success, and pos still moves past its 16 bytes.
                        if(block == 3 && this.baseReader is Prirovio.Veldevex.VeldevexReaders.CircleReader)
                        {
                            result = true;
                        }
                        else
                        {
                            // Each block is tried with the first key string and then once with the
                            // all-F key.
                            SetCardKey("CARD_KEY_PLACEHOLDER");
                            result = baseReader.WriteBlock(sec, GeneralUtility.HexToDecimal(block2), data);
                            if (!result)
                            {
                                SetCardKey("FFFFFFFFFFFF");
                                result = baseReader.WriteBlock(sec, GeneralUtility.HexToDecimal(block2), data);
                            }
                        }
                        if (!result)
                        {
                            return false;
                        }
                        pos += 16;
                    }
                    
                }

                // Sectors 32–39 are reached only when all 32 × 4 blocks were consumed, which needs
                // a buffer of at least 32 × 4 × 16 = 2048 bytes.
                if (!finishWrite)
                {
                    for (byte sec = 32; sec < 40; sec++)
                    {
                        for (byte block = 0; block < 16; block++)
                        {
                            if (dataBuffer.Length < pos + 16)
                            {
                                finishWrite = true;
                                break;
                            }

                            var blocks = GeneralUtility.GetSectorBlocks(sec);
                            var block2 = blocks[block].ToString();
                            var data = dataBuffer.Skip(pos).Take(16).ToArray().ToHexString();

                            if (block == 15 && this.baseReader is Prirovio.Veldevex.VeldevexReaders.CircleReader)
                            {
                                result = true;
                            }
                            else
                            {
                                SetCardKey("CARD_KEY_PLACEHOLDER");
                                result = baseReader.WriteBlock(sec, GeneralUtility.HexToDecimal(block2), data);
                                if (!result)
                                {
                                    SetCardKey("FFFFFFFFFFFF");
                                    result = baseReader.WriteBlock(sec, GeneralUtility.HexToDecimal(block2), data);
                                }
                            }
                            if (!result)
                            {
                                return false;
                            }
                            pos += 16;
                        }
                    }
                }
                
                #region Write Key After Data Succeeded
               
                // For readers other than CircleReader, the held block is written last. If the
                // buffer never reached it (under 80 bytes, so keyByteArray is not 16 bytes), the
                // call returns false after the earlier blocks were already written.
                if (!(this.baseReader is Prirovio.Veldevex.VeldevexReaders.CircleReader))
                {
                    if (keyByteArray != null && keyByteArray.Count == 16)
                    {
                        var blocks = GeneralUtility.GetSectorBlocks(1);
                        var block2 = blocks[0].ToString();
                        var data = keyByteArray.ToArray().ToHexString();
                        SetCardKey("CARD_KEY_PLACEHOLDER");
                        result = baseReader.WriteBlock((byte)1, GeneralUtility.HexToDecimal(block2), data);
                        if (!result)
                        {
                            SetCardKey("FFFFFFFFFFFF");
                            result = baseReader.WriteBlock((byte)1, GeneralUtility.HexToDecimal(block2), data);
                        }
                        if (!result)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// A null or empty key is ignored and the previous ActiveKey stays in place. The key
        /// remains set on baseReader for every later call.
        /// </summary>
        public virtual void SetCardKey(string cardKey)
        {
            if (!(string.IsNullOrEmpty(cardKey)))
            {
                baseReader.ActiveKey = cardKey;
            }
        }

        /// <summary>
        /// CardSize 1 formats 16 sectors, and any other value formats 40. Every block except sector
        /// 0's header block goes through Write(byte, int, Hashtable) from one table. Data blocks
        /// get 32 zeros, and last blocks get the all-F key parts around the fixed middle string.
        /// </summary>
        public virtual bool FormatCard(int CardSize)
        {
            try
            {
                int blocksWithName;
                if (CardSize == 1)
                    blocksWithName = 16;
                else
                    blocksWithName = 40;
                int BlockCount;
                Hashtable hashTable = new Hashtable(6);
                hashTable["keya2"] = "FFFFFFFFFFFF";
                hashTable["key2"] = "FF078069";
                hashTable["keyb2"] = "FFFFFFFFFFFF";
                hashTable["0"] = "00000000000000000000000000000000";
                hashTable["1"] = "00000000000000000000000000000000";
                hashTable["2"] = "00000000000000000000000000000000";

                for (int count = 0; count < blocksWithName; count++)
                {
                    // From sector 32 on, entries 0–14 are set so that blocks 3–14 also get zero
                    // data; block 15 takes the key parts.
                    if (count > 31)
                    {
                        BlockCount = 16;
                        for (int Block = 0; Block < 15; Block++)
                        {
                            hashTable[Block + ""] = "00000000000000000000000000000000";
                        }
                    }
                    else
                    {
                        BlockCount = 4;
                    }
                    for (int i = 0; i < BlockCount; i++)
                    {
                        //Ignore The Header of the Card;
                        if (count == 0 && i == 0)
                        {
                            continue;
                        }
                        // Write takes its own exclusive connection and leaves the key alone, so
                        // this switch decides which key each attempt uses.
                        SetCardKey("CARD_KEY_PLACEHOLDER");
                        if (Write((byte)count, i, hashTable) != 0)
                        {
                            SetCardKey("FFFFFFFFFFFF");
                            if (Write((byte)count, i, hashTable) != 0)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads block 0 of sector 1 with the all-F key, then restores the previous key. A block of
        /// 32 'f' or 32 '0' characters counts as new, case-insensitively. Any exception returns
        /// false, and the raw block text is passed out through block.
        /// </summary>
        public virtual bool IsNewCard(out string block)
        {
            block = null;
            try
            {
                var readedKey = baseReader.ActiveKey.Replace(" ", "");
                SetCardKey("FFFFFFFFFFFF");
                block = ReadSector(1)["0"].ToString();

                SetCardKey(readedKey);
                return (block.ToLower() == new string('f', 32) || block.ToLower() == new string('0', 32));
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the sector 0 table through ReadWithAllKeys, so an exception after both keys
        /// reaches the caller.
        /// </summary>
        public virtual Hashtable IReadSectorZero()
        {
            Hashtable hashTable = ReadWithAllKeys(0);
            return hashTable;
        }
        #endregion


        #region ICardReader Interface
        /// <summary>
        /// Copies errorMessage out through errorMsg and returns the log list as it stands, which
        /// may be null.
        /// </summary>
        public List<string> GetLog(ref CardManagementErrors errorMsg)
        {
            errorMsg = errorMessage;
            return log;
        }
        #endregion


        /// <summary>
        /// These members throw NotSupportedException in this class; PresentPin and ChangePin are
        /// virtual and can be overridden.
        /// </summary>
        public string GetName() { throw new NotSupportedException(); }

        public void Write(IEnumerable<ByteBuffer> data, bool convertHexa) { throw new NotSupportedException(); }

        public int GetCardType(ref int cardType) { throw new NotSupportedException(); }
        public virtual bool PresentPin(string Pin) { throw new NotSupportedException(); }
        public virtual bool ChangePin(string OldPinst, string NewPinst) { throw new NotSupportedException(); }

        public bool Write(byte[] dataBuffer, string cardType, byte[] Signaturekey,string vendorId="")
        {
            throw new NotSupportedException();
        }

        public string ReadCardVendor()
        {
            throw new NotSupportedException();
        }

        public List<WaterReadCard> ReadRetrivalCards(string meterNumber)
        {
            throw new NotSupportedException();
        }

        public bool MakeMassCheckCard(string meterNumber)
        {
            throw new NotSupportedException();
        }

        public bool ClearCard()
        {
            throw new NotSupportedException();
        }
    }
}
