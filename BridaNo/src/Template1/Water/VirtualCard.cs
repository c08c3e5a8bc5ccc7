/*
 * Keeps a card image in memory as sectors of 32-character block strings and rebuilds it from a
 * payment integrator's token. It parses identifiers, authentication fields and meter or command
 * data out of that image, and it can write data back into blocks and serialize the image as a new
 * token. Almost every method indexes CardModel.Sectors, so the sectors must already hold the
 * blocks being addressed. Sector 3 blocks 0 and 1 supply the key that GetBlockData uses to decrypt
 * sector 1 and sectors 5 to 19. Sector 2 and the meter blocks are read raw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Template1.Enums;
using Template1.Models;
using static Template1.Common.CommonOperations;

namespace Template1.Water
{
    public class VirtualCard
    {
        #region Properties
        /// <summary>
        /// Holds sectors, parsed identifiers, authentication and meter data;
        /// GetVirtualCardFromToken overwrites most of it on each call.
        /// </summary>
        public VirtualCardModel CardModel { get; set; }
        /// <summary>
        /// Default key block. Every sector rebuilt from a token gets it as SectorKey, and WriteData
        /// on non-32K cards writes it into a block. It equals what the second constructor builds
        /// from the default activeKey.
        /// </summary>
        private string keyBlock = "FFFFFFFFFFFFFF078069FFFFFFFFFFFF";
        /// <summary>
        /// When false, GenerateNewToken cuts the token to a fixed length.
        /// </summary>
        public bool FullToken { get; set; }
        /// <summary>
        /// WriteData only distinguishes Card32K from every other size.
        /// </summary>
        public CardSize CardSize { get; set; } = CardSize.Card32K;
        #endregion
        /// <summary>
        /// Keeps the default keyBlock, FullToken false and a 32K size; the card model comes from
        /// VirtualCardModel's parameterless constructor.
        /// </summary>
        public VirtualCard()
        {
            CardModel = new VirtualCardModel();
        }
        /// <summary>
        /// keyBlock is activeKey followed by a fixed 20-character tail, so a 12-character key gives
        /// a 32-character value, the width of one block. The integrator and this key block seed the
        /// card model.
        /// </summary>
        public VirtualCard(PaymentIntegrator paymentIntegrator, bool fullToken = false, string activeKey = "FFFFFFFFFFFF", CardSize cardSize = CardSize.Card32K)
        {
            keyBlock = activeKey + "FF078069FFFFFFFFFFFF";
            CardModel = new VirtualCardModel(paymentIntegrator, keyBlock);
            FullToken = fullToken;
            this.CardSize = cardSize;
        }

        #region Methods

        /// <summary>
        /// Flattens every block of every sector, in list order, into one array. GenerateNewToken
        /// relies on this order to rebuild the token, so sector 0 block 0 comes first.
        /// </summary>
        public string[] ToStringArray()
        {
            string[] blocksArray;
            ArrayList blocksList = new ArrayList();

            for (var counters = 0; counters < CardModel.Sectors.Count; counters++)
                for (var counter = 0; counter < CardModel.Sectors[counters].Blocks.Count; counter++)
                    blocksList.Add(CardModel.Sectors[counters].Blocks[counter].BlockData);

            blocksArray = (string[])blocksList.ToArray(typeof(string));

            return blocksArray;
        }
        #endregion

        #region Read Token

        /// <summary>
        /// Rebuilds the card from cardToken and parses it. The token is cut into TokenLength / 32
        /// blocks using integer division, so a TokenLength of 100 uses only 3 blocks (96
        /// characters). The blocks are laid into sectors, then decoded into identifiers,
        /// authentication data and meter or command data. Returns false if no block can be formed
        /// or any step outside the inner try blocks throws. By then PaymentIntegrator and Sectors
        /// may already be replaced, so the model can be left partly updated.
        /// </summary>
        public bool GetVirtualCardFromToken(PaymentIntegrator paymentIntegrator, string cardToken, bool lastestReadingMeter = false)
        {
            try
            {
                CardModel.PaymentIntegrator = paymentIntegrator;
                int l = CardModel.PaymentIntegrator.TokenLength;
                string[] blockArray;

                int blockCount = CardModel.PaymentIntegrator.TokenLength / 32;

                blockArray = Enumerable.Repeat<string>(new string('0', 32), blockCount).ToArray<string>();

                int k = 0;

                for (int counter = 0; counter < blockCount; counter++)
                {
                    try
                    {
                        if (l >= 32)
                        {
                            // Each pass takes the next 32 characters at offset k. If the token is
                            // shorter than TokenLength, Substring throws and the catch below
                            // leaves that block as an empty string instead of ending the read.
                            blockArray[counter] = cardToken.Substring(k, 32);
                        }
                        else if (l > 0)
                        {
                            blockArray[counter] = cardToken.Substring(k);
                        }
                        else
                        {
                            blockArray[counter] = string.Join("", new string[32]);
                        }
                    }
                    catch (Exception ex)
                    {
                        blockArray[counter] = string.Join("", new string[32]);
                    }

                    k = k + 32;
                    l = l - 32;
                }

                // Sectors 0 to 31 receive 4 blocks and later sectors 16, taken in order from
                // blockArray. When the blocks run out, the current sector is added partly filled
                // and any following sectors are added empty. Example: 128 blocks fill sectors 0 to
                // 31 exactly.
                CardModel.Sectors = new List<Sector>();

                if (blockArray.Length == 0)
                    return false;

                Sector newSector;
                Block newGetBlock;

                int j = 0;

                for (var countSectors = 0; countSectors < paymentIntegrator.SectorsNumber; countSectors++)
                {
                    if (countSectors < 32)
                    {
                        newSector = new Sector();

                        for (var blocks = 0; blocks < 4; blocks++)
                        {
                            if (j >= blockArray.Length)
                            {
                                break;
                            }

                            newGetBlock = new Block();
                            newGetBlock.BlockNo = blocks;
                            newGetBlock.BlockData = blockArray[j];
                            newSector.Blocks.Add(newGetBlock);
                            j++;

                        }

                        newSector.SectorNo = countSectors;
                        // Each rebuilt sector carries keyBlock, not a key taken from the token.
                        newSector.SectorKey = keyBlock;
                        CardModel.Sectors.Add(newSector);
                    }
                    else
                    {
                        newSector = new Sector();

                        for (var blocks = 0; blocks < 16; blocks++)
                        {
                            if (j >= blockArray.Length)
                            {
                                break;
                            }

                            newGetBlock = new Block();
                            newGetBlock.BlockNo = blocks;
                            newGetBlock.BlockData = blockArray[j];
                            newSector.Blocks.Add(newGetBlock);
                            j++;
                        }

                        newSector.SectorNo = countSectors;
                        newSector.SectorKey = keyBlock;
                        CardModel.Sectors.Add(newSector);
                    }

                    if (countSectors + 1 == paymentIntegrator.SectorsNumber)
                        break;
                }

                // The key is the raw text of sector 3 blocks 0 and 1 joined (64 characters). The
                // token therefore needs at least 14 blocks, or this throws and the method returns
                // false.
                CardModel.EncryptionKey = ReadEncryptionKey();

                // Identifier fields come from sector 2 blocks 0 and 1, read without decryption, 64
                // characters in all; the offsets below index into that string.
                string identifers = GetBlockData(CardModel.EncryptionKey, 2, 0, false) + GetBlockData(CardModel.EncryptionKey, 2, 1, false);

                DateTime? configurationDate = null, lastisscueDateValue = null, authConfigurationDate = null, authisscueDateValue = null;

                try
                {
                    // Configuration date layout: day at 32, month at 34, two-digit year at 36
                    // (plus 2000), hour at 38, minute at 40, second at 42. A zero day byte means
                    // no date. An impossible date throws, and the empty catch leaves the value
                    // null.
                    configurationDate = identifers.Substring(32, 2).ToDigitsBytes()[0] == 0 ? (DateTime?)null : new DateTime(identifers.Substring(36, 2).ToDigitsBytes()[0] + 2000,
                        identifers.Substring(34, 2).ToDigitsBytes()[0],
                        identifers.Substring(32, 2).ToDigitsBytes()[0],
                        identifers.Substring(38, 2).ToDigitsBytes()[0],
                        identifers.Substring(40, 2).ToDigitsBytes()[0],
                        identifers.Substring(42, 2).ToDigitsBytes()[0]);

                    authConfigurationDate = configurationDate;
                }
                catch (Exception ex)
                {

                }
                try
                {
                    // Issue date uses day at 44, month at 46 and year at 48 plus 2000, with the
                    // same zero-day and invalid-date handling.
                    lastisscueDateValue = identifers.Substring(44, 2).ToDigitsBytes()[0] == 0 ? (DateTime?)null : new DateTime(identifers.Substring(48, 2).ToDigitsBytes()[0] + 2000,
                        identifers.Substring(46, 2).ToDigitsBytes()[0],
                        identifers.Substring(44, 2).ToDigitsBytes()[0]);

                    authisscueDateValue = lastisscueDateValue;
                }
                catch (Exception ex)
                {

                }

                // CardNo spans characters 2 to 9, Min 10 to 17, mode 18, meter actions 26 and the
                // command count 28 to 31; characters 20 to 25 are not read here.
                CardModel.Identifiers = new CardIdentifiersData()
                {
                    CardFun = identifers.Substring(0, 2).ToDigitsBytes()[0],
                    CardNo = Converter.ToUInt32(identifers.Substring(2, 8).ToDigitsBytes(), 0, true),
                    Min = Converter.ToUInt32(identifers.Substring(10, 8).ToDigitsBytes(), 0, true),
                    mode = identifers.Substring(18, 2).ToDigitsBytes()[0],
                    MeterActions = identifers.Substring(26, 2).ToDigitsBytes()[0],
                    commandsCount = Converter.ToInt16(identifers.Substring(28, 4).ToDigitsBytes(), 0, true),
                    configurationDate = authConfigurationDate,
                    IssueDate = authisscueDateValue
                };

                // Authentication is sector 1 block 0 and Authentication2 is sector 1 block 2, both
                // decrypted with the sector 3 key.
                CardModel.Authentication = GetBlockData(CardModel.EncryptionKey, 1, 0, true);

                string Authentication2 = GetBlockData(CardModel.EncryptionKey, 1, 2, true);

                DateTime? expirationDateValue = null;
                DateTime? lastTransactionDateValue = null;

                try
                {
                    // Expiration reads day at 20, month at 22 and a 16-bit year at 24 plus 2000.
                    // The last transaction date reads minute at 18, hour at 20, day at 22, month
                    // at 24 and year at 26, with seconds fixed at 0. Both share one try, so a bad
                    // expiration date also leaves the last transaction date null.
                    expirationDateValue = new DateTime(Converter.ToInt16(CardModel.Authentication.Substring(24, 4).ToDigitsBytes(), 0, true) + 2000,
                        CardModel.Authentication.Substring(22, 2).ToDigitsBytes()[0],
                        CardModel.Authentication.Substring(20, 2).ToDigitsBytes()[0]);

                    lastTransactionDateValue = new DateTime(Authentication2.Substring(26, 2).ToDigitsBytes()[0] + 2000,
                        Authentication2.Substring(24, 2).ToDigitsBytes()[0],
                        Authentication2.Substring(22, 2).ToDigitsBytes()[0],
                        Authentication2.Substring(20, 2).ToDigitsBytes()[0],
                        Authentication2.Substring(18, 2).ToDigitsBytes()[0],
                        0);
                }
                catch (Exception ex)
                {

                }

                // The last byte of Authentication (characters 30 and 31) is parsed as hex and
                // rendered as 8 binary digits. Digits 2 to 5 select the card type, and digits 6
                // and 7 give the meter flags. Example: 4B becomes 01001011, so 0010 goes to
                // ConvertBin2Dec and 11 sets isMeterGenerated; 10 there would set PutOnMeter
                // instead.
                Byte signature = Convert.ToByte("0x" + CardModel.Authentication[30].ToString() + CardModel.Authentication[31].ToString(), 16);
                string authenticationCommandSignature = Convert.ToString(signature, 2).PadLeft(8, '0');
                CardOperationType cardType = CardServiceMethods.GetCardType(Bravovio1107Utility.ConvertBin2Dec(authenticationCommandSignature.Substring(2, 4)));


                CardModel.AuthenticationData = new AuthenticationModel()
                {
                    StartCustomerId = Converter.ToUInt32(CardModel.Authentication.Substring(0, 8).ToDigitsBytes(), 0, true),
                    EndCustomerId = Converter.ToUInt32(Authentication2.Substring(0, 8).ToDigitsBytes(), 0, true),
                    TimeEffective = Converter.ToUInt16(CardModel.Authentication.Substring(12, 4).ToDigitsBytes(), 0, true),
                    MeterId = Converter.ToUInt32(CardModel.Authentication.Substring(0, 8).ToDigitsBytes(), 0, true),
                    DepartmentId = Converter.ToUInt16(CardModel.Authentication.Substring(8, 4).ToDigitsBytes(), 0, true),
                    CommandsSize = Converter.ToUInt16(CardModel.Authentication.Substring(16, 4).ToDigitsBytes(), 0, true),
                    ExpirationDate = expirationDateValue,
                    LastTransactionDate = lastTransactionDateValue,
                    MeterCount = Converter.ToUInt16(Authentication2.Substring(12, 4).ToDigitsBytes(), 0, true),
                    DataFlags = CardModel.Authentication.Substring(28, 2).ToDigitsBytes()[0],
                    Signature = CardModel.Authentication.Substring(30, 2).ToDigitsBytes()[0],
                    isMeterGenerated = (authenticationCommandSignature.Substring(6, 1) + authenticationCommandSignature.Substring(7, 1)) == "11",
                    PutOnMeter = (authenticationCommandSignature.Substring(6, 1) + authenticationCommandSignature.Substring(7, 1)) == "10",
                    CardType = cardType
                };

                // UniqueID is the first 16 characters of sector 0 block 0, read raw.
                CardModel.UniqueID = CardModel.Sectors[0].Blocks[0].BlockData.Substring(0, 16);

                if (CardModel.AuthenticationData.PutOnMeter || CardModel.AuthenticationData.isMeterGenerated)
                {
                    // On cards put on or generated by a meter, mode is forced to 1 unless it is 5;
                    // this changes which branch parses meter data further down.
                    CardModel.Identifiers.mode = CardModel.Identifiers.mode == 5 ? CardModel.Identifiers.mode : (Byte)1;
                }

                string meterBuffer = "";
                string commandsBuffer = "";

                // Meter data is raw token blocks 80 to 127 joined; a shorter token simply yields
                // fewer characters here.
                meterBuffer = string.Join("", blockArray.Skip(80).Take(48));

                // Commands are decrypted from sector 5 blocks 2 and 3 and all four blocks of
                // sectors 6 to 19, 58 blocks in all. These sectors must exist for non-retrieval
                // cards, or the method returns false.
                if (cardType != CardOperationType.RetrievalCard)
                {
                    for (var sectorNo = 5; sectorNo < 20; sectorNo++)
                    {
                        if (sectorNo == 5)
                        {
                            for (var i = 2; i < 4; i++)
                            {
                                commandsBuffer += GetBlockData(CardModel.EncryptionKey, sectorNo, i, true);
                            }
                        }
                        else
                        {
                            for (var i = 0; i < 4; i++)
                            {
                                commandsBuffer += GetBlockData(CardModel.EncryptionKey, sectorNo, i, true);
                            }
                        }
                    }
                }

                Byte flags = CardModel.AuthenticationData.DataFlags;
                Dictionary<string, string> dicMeterData = new Dictionary<string, string>();

                int length = 0;
                if (cardType == CardOperationType.RetrievalCard)
                {
                    // For retrieval cards, a block count is read from Authentication2 characters 8
                    // to 11, and that many raw blocks are taken starting at block 22. Meters are
                    // parsed one after another from this buffer, each continuing at the offset the
                    // previous one returned, and stored by meter index.
                    short commandsBufferLength = Converter.ToInt16(Authentication2.Substring(8, 4).ToDigitsBytes(), 0, true);
                    string commandsBufferNew = string.Join("", blockArray.Skip(22).Take(commandsBufferLength));
                    Dictionary<int, Dictionary<string, string>> dicRetrievalMeterData = new Dictionary<int, Dictionary<string, string>>();

                    for (var count = 0; count < CardModel.AuthenticationData.MeterCount; count++)
                    {
                        dicMeterData = new Dictionary<string, string>();
                        length = PrepareDictionaryOFMeterData(flags, commandsBufferNew, length, dicMeterData, true);
                        dicRetrievalMeterData.Add(count, dicMeterData);
                    }

                    CardModel.RetrievalData = dicRetrievalMeterData;
                }
                else if (cardType == CardOperationType.PredefinedLimitedParameterCard || cardType == CardOperationType.PostdefinedLimitedParameterCard)
                {
                    // Limited parameter cards parse commandsCount commands and, when meters are
                    // present, add the whole raw meter buffer unparsed under MetersData.
                    dicMeterData = GetCommandsDictionary(commandsBuffer, CardModel.Identifiers.commandsCount);

                    if (CardModel.AuthenticationData.MeterCount > 0)
                    {
                        dicMeterData.Add("MetersData", meterBuffer);
                    }
                }
                else
                {
                    // Other cards with the latest-reading flag parse only the first 2 commands in
                    // two cases: a meter-placed card in mode 2, or another card in any mode but 1.
                    // Otherwise, meter-placed cards split the meter buffer by DataFlags into
                    // dicMeterData in place. Other cards set MeterCount to 0 and parse
                    // commandsCount commands.
                    if (CardModel.AuthenticationData.PutOnMeter || CardModel.AuthenticationData.isMeterGenerated)
                    {
                        if ((CardModel.Identifiers.mode == 2) & lastestReadingMeter)
                        {
                            dicMeterData = GetCommandsDictionary(commandsBuffer, 2);
                        }
                        else
                        {
                            PrepareDictionaryOFMeterData(flags, meterBuffer, length, dicMeterData);
                        }
                    }
                    else
                    {
                        if (CardModel.Identifiers.mode != 1 & lastestReadingMeter)
                        {
                            dicMeterData = GetCommandsDictionary(commandsBuffer, 2);
                        }
                        else
                        {
                            CardModel.AuthenticationData.MeterCount = 0;
                            dicMeterData = GetCommandsDictionary(commandsBuffer, CardModel.Identifiers.commandsCount);
                        }
                    }
                }

                CardModel.MeterData = dicMeterData;

                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Walks DataFlags from bit 7 down to bit 0. For each set bit, it cuts the next
        /// length-prefixed section out of the buffer under a fixed key, so the section order in the
        /// buffer must match this bit order. Example: with only bits 7 and 1 set,
        /// ClientAndMeterData is read first and ReadingQuantity second. Returns the offset just
        /// past the last section read; a dictionary that already holds one of these keys makes Add
        /// throw.
        /// </summary>
        public int PrepareDictionaryOFMeterData(Byte dataflags, string meterDataBuffer, int length, Dictionary<string, string> meterData, bool isRetrievalCard = false)
        {
            if (GetBitValue(dataflags, 7) == 1)
            {
                length = GetDictionaryMeterBuffer("ClientAndMeterData", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 6) == 1)
            {
                length = GetDictionaryMeterBuffer("PriceSchedule", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 5) == 1)
            {
                length = GetDictionaryMeterBuffer("Deduction", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 4) == 1)
            {
                length = GetDictionaryMeterBuffer("OffTimes", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 3) == 1)
            {
                length = GetDictionaryMeterBuffer("CreditInfo", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 2) == 1)
            {
                length = GetDictionaryMeterBuffer("CreditBalance", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 1) == 1)
            {
                length = GetDictionaryMeterBuffer("ReadingQuantity", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            if (GetBitValue(dataflags, 0) == 1)
            {
                length = GetDictionaryMeterBuffer("MState", meterDataBuffer, length, meterData, isRetrievalCard);
            }

            return length;
        }

        public int GetDictionaryMeterBuffer(string key, string commanduffer, int length, Dictionary<string, string> meterData, bool isRetrieval = false)
        {
            // Each section starts with a 4-character length counted in bytes, so its text is twice
            // that many characters after the prefix. Example: at offset 0 with a length of 10,
            // characters 4 to 23 are stored and 24 is returned.
            short commandLength = Converter.ToInt16(commanduffer.Substring(length, 4).ToDigitsBytes(), 0, true);
            // On retrieval buffers a zero length makes the read jump to a computed offset and read
            // the length there. Offset 100 gives count 0 and a new offset of 2 * 30000 - 512 =
            // 59488; offset 70000 gives count 1 and 119488.
            if (commandLength == 0 && isRetrieval)
            {
                int count = length / 60000;
                length = ((count + 1) * 2) * 30000 - 512;
                commandLength = Converter.ToInt16(commanduffer.Substring(length, 4).ToDigitsBytes(), 0, true);
            }

            length = length + 4;
            // Substring throws when the buffer is too short and Add throws on a repeated key;
            // neither is caught here, so the caller's handler decides the outcome.
            meterData.Add(key, commanduffer.Substring(length, commandLength * 2));
            length += commandLength * 2;
            return length;
        }

        /// <summary>
        /// Reads up to commandsCount commands. Each is a 2-character ID followed by data whose byte
        /// length is the number in the MeterCommands member's description. Example: an ID whose
        /// description is 3, at offset 0, stores characters 2 to 7 under the member's name, and the
        /// next ID is read at 8. Zero-length commands are consumed but not stored. Any exception,
        /// such as a non-numeric description, a repeated command or data past the end, stops
        /// parsing and returns the commands gathered so far.
        /// </summary>
        public Dictionary<string, string> GetCommandsDictionary(string commandBuffer, int commandsCount)
        {
            Dictionary<string, string> dicCommand = new Dictionary<string, string>();

            try
            {
                for (var i = 0; i < commandBuffer.Length; i++)
                {
                    if (commandsCount > 0)
                    {
                        Byte commandID = commandBuffer.Substring(i, 2).ToDigitsBytes()[0];

                        int commandLength = int.Parse(((MeterCommands)commandID).GetDescription());
                        if (commandLength > 0)
                        {
                            dicCommand.Add(((MeterCommands)commandID).ToString(), commandBuffer.Substring(i + 2, commandLength * 2));
                        }

                        // Subtracting 1 offsets the loop's own i++, landing exactly on the next
                        // command ID.
                        i = i + (commandLength * 2) + 2 - 1;
                        commandsCount--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return dicCommand;
        }

        public string GenerateNewToken()
        {
            string[] tokenArray = ToStringArray();
            string newToken = "";

            // Blocks are appended in card order until the token first becomes longer than
            // TokenLength, so it can exceed TokenLength by up to one block. Example: with
            // TokenLength 100 the loop stops at 128 characters.
            for (var cnt = tokenArray.Length; cnt > 0; cnt--)
            {
                newToken += tokenArray[tokenArray.Length - cnt];
                if (newToken.Length > CardModel.PaymentIntegrator.TokenLength)
                    break;
            }

            // Without FullToken the token is cut to its first 2558 characters, and Substring
            // throws if it is shorter.
            if (!FullToken)
            {
                newToken = newToken.Substring(0, 2558);
            }

            // Only IsEncoded decides the output. Both encoded branches turn the hex text into
            // bytes and return it as Base64; otherwise the hex text is returned.
            if(CardModel.PaymentIntegrator.IsHexa && CardModel.PaymentIntegrator.IsEncoded)
            {
                string newTokenValue = Convert.ToBase64String(PaymentServiceMethods.HexStringToHex(newToken));
                return newTokenValue;
            }
            else if (CardModel.PaymentIntegrator.IsEncoded)
            {
                newToken = Convert.ToBase64String(PaymentServiceMethods.HexStringToHex(newToken));
                return newToken;
            }
            else
                return newToken;
        }

        public byte[] GenerateNewTokenBytes()
        {
            // Converts the result of GenerateNewToken, so the same truncation and encoding rules
            // apply before ToDigitsBytes.
            return GenerateNewToken().ToDigitsBytes();
        }

        public string GetCustomerCode()
        {
            // Reads the same decrypted first 8 characters of sector 1 block 0 that
            // GetVirtualCardFromToken stores as StartCustomerId and returns them as decimal text;
            // the sectors must already be filled.
            string authentication = GetBlockData(ReadEncryptionKey(), 1, 0, true);
            return Converter.ToUInt32(authentication.Substring(0, 8).ToDigitsBytes(), 0, true).ToString().Trim();
        }
        #endregion

        #region Write Token
        /**************************************************************************/
        /* Method Description : to write the incoming data on to the card  and     */
        /*                      create a token                                      */
        /* Parameters     lastUsedBlock - if 1, write on second block onwards      */
        /*                0 - first block                                          */
        /*                                                                         */
        /* data - incomingdata from the UI */
        /* isEncrypted -  if true data encrypted using secret key configured*/
        /**************************************************************************/
        public int WriteData(int lastUsedBlock, int lastSector, string Data, Boolean isEncrypted, Byte[] keyForEncrypt)
        {
            // Writes Data in 32-character chunks into the in-memory blocks, starting at
            // lastUsedBlock of lastSector. Returns 0 when every write succeeds and 1 at the first
            // failed write, leaving earlier chunks written. Empty Data writes nothing and returns
            // 0.
            int returnCode = 0;
            int DataSize = 0;
            int CardSectorNo = lastSector;
            int BlockNo = lastUsedBlock;

            while (DataSize < Data.Length)
            {
                // On 32K cards block numbers run 0 to 3, and the sector advances after block 3.
                // Example: 70 characters written from sector 0 block 1 fill blocks 1 and 2 and,
                // zero-padded, block 3, leaving the sector counter at 1.
                if (CardSize == CardSize.Card32K)
                {
                    if (BlockNo > 3)
                        BlockNo = 0;
                }
                else
                {
                    // On other sizes, once the block number passes 2, keyBlock is written into
                    // that block slot of the current sector and data resumes at block 0; a failed
                    // key write returns 1.
                    if (BlockNo > 2 || BlockNo > 14)
                    {
                        if (!WriteToBlock(CardSectorNo, BlockNo, keyBlock))
                            return 1;

                        BlockNo = 0;
                    }
                }

                // The table only ever holds the current chunk, keyed by its block number as text.
                Hashtable block = new Hashtable(6);
                // The final chunk may be shorter than 32 characters and is padded on the right
                // with '0'; for example, 6 leftover characters get 26 zeros.
                if (DataSize + 32 > Data.Length)
                {
                    block[BlockNo.ToString()] = Data.Substring(DataSize, Data.Length - DataSize);
                }
                else
                {
                    block[BlockNo.ToString()] = Data.Substring(DataSize, 32);
                }
                block[BlockNo.ToString()] = block[BlockNo.ToString()].ToString().PadRight(32, '0');

                // Encryption runs after padding, so the whole 32-character chunk is encrypted;
                // WriteToBlock then passes the result through CompleteStringWithZeros at width 32.
                if (isEncrypted)   //Encrypt the data before writing it on the card
                {
                    block[BlockNo.ToString()] = CryptoProvider.Encrypt(Convert.ToString(block[BlockNo.ToString()]), keyForEncrypt);
                }

                returnCode = ((WriteToBlock(CardSectorNo, BlockNo, block[BlockNo.ToString()].ToString())) ? 0 : 1);

                if (CardSize == CardSize.Card32K)
                {
                    if (BlockNo == 3)
                        CardSectorNo = CardSectorNo + 1;
                }
                else
                {
                    if (BlockNo == 2 || BlockNo == 14)
                        CardSectorNo = CardSectorNo + 1;
                }

                if (returnCode == 0)
                {
                 }
                else
                {
                    return 1;
                }

                DataSize = DataSize + 32;

                BlockNo = BlockNo + 1;
            }
            return returnCode;
        }

        /**************************************************************************/
        /* Method Description :Writes the Blockdata of the specified block of the */
        /*                     specified sector                                   */
        /*                                                                        */
        /* Parameters     SectorNumber - Sectornumber                             */
        /*                BlockNumber - Blocknumber                               */
        /*                BlockData - String that has to be written               */
        /*                                                                        */
        /* Returns        True if write is successful,false if failure           */
        /**************************************************************************/
        private bool WriteToBlock(int SectorNumber, int BlockNumber, string BlockData)
        {
            // Updates only the in-memory model. Any exception, such as a sector or block that does
            // not exist, is reported as false rather than thrown.
            try
            {
                CardModel.Sectors[SectorNumber].Blocks[BlockNumber].BlockData = CompleteStringWithZeros(BlockData, 32);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Write

        #region CRUD

        /**************************************************************************/
        /* Method Description :To decrypt the encrypted data after reading from   */
        /*                     the card.                                          */
        /*                     This is the secret Key configured                  */
        /* Parameters All Parameters of type byte                                 */
        /*            EncryptionKey - Encryption Key                              */
        /*            sectorNumber - Sector no to be read                         */
        /*            BlockNumber - Block no within the sector                    */
        /*            IsEncrypt - true - Data  IsEncrypt is decrypted using the   */
        /*                                defined Key                             */
        /*                        false- Raw data is returned                     */
        /* Returns - Decrypted/Normal Block data in the form of an string        */
        /**************************************************************************/
        public string ReadEncryptionKey()
        {
            // Returns the raw text of sector 3 blocks 0 and 1 joined; throws if those blocks are
            // absent.
            return CardModel.Sectors[3].Blocks[0].BlockData + CardModel.Sectors[3].Blocks[1].BlockData;
        }

        /// <summary>
        /// Returns the raw block text, or, when IsEncrypt is true, that text decrypted by
        /// Bravovio1107Utility.Decrypt with EncryptionKey. A missing sector or block throws to the
        /// caller.
        /// </summary>
        public string GetBlockData(string EncryptionKey, int sectorNumber, int BlockNumber, bool IsEncrypt)
        {
            string BlockData;
            BlockData = CardModel.Sectors[sectorNumber].Blocks[BlockNumber].BlockData;

            if (IsEncrypt)
                BlockData = Bravovio1107Utility.Decrypt(BlockData, EncryptionKey);

            return BlockData;
        }

        #endregion CRUD
    }
}
