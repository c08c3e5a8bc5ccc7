/*
 * Drives a card reader through a connection object and an APDUPlayer, carrying out the ICardReader
 * operations as named Read Binary and Update Binary commands. Connect picks a reader in
 * ConnectReader, creates the player once and selects the card's files. For every command,
 * BuildParam turns a decimal byte offset into P1/P2 and a decimal length into Le. Read(int),
 * Write(byte[]), FormatCard and GetCardType each call Connect themselves and call Disconnect in a
 * finally block. The sector reads and writes, the frame Write, IReadSectorZero,
 * GetRFIDUniqueIDFrame and GetApduLog expect Connect to have run already. The static Offest
 * carries the running write position and is shared by all instances.
 */
using Prirovio.CardManager.CardReaders.Helper;
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Reader;
using Prirovio.CardManager.Core.Models;
using Prirovio.CardManager.Infrastructure;
using Prirovio.GemCard;
using Prirovio.SmartCardPlayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Prirovio.CardManager.CardReaders.Interface;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    internal sealed class DualInterfaceCardReader : ICardReader, IState
    {
        /// <summary>
        /// Reader name: when the constructor supplies it, ConnectReader tries only that reader;
        /// otherwise the first reader that connects is stored here, and later connects go straight
        /// to it.
        /// </summary>
        private string factoryType { get; set; }
        public static bool CardSequential = true;
        /// <summary>
        /// Static, so all instances share one write position, and constructing any instance resets
        /// it to 0.
        /// </summary>
        public static int Offest { get; set; }
        private CardBase Card { get; set; }
        private APDUPlayer ApduPlayer { get; set; }
        private APDUParam ApduParam { get; set; }

        public ReaderState CurrentState { get; set; }
        public bool IsConnected
        {
            get
            {
                return CurrentState == ReaderState.Connected;
            }
        }
        public bool IsOperationCompleted { get; set; }

        public string CardATR { get; set; }


        /// <summary>
        /// On success, factoryType holds the connected reader and CardReaderType is derived from
        /// its name. When no reader connects, including when ListReaders returns none, it throws
        /// with an inner exception whose message joins every collected error with ", ".
        /// </summary>
        public void ConnectReader(CardBase m_iCard)
        {
            try
            {
                bool ok = false;
                var errs = new List<string>();
                if (!string.IsNullOrEmpty(factoryType))
                {
                    try
                    {
                        m_iCard.Connect(factoryType, SHARE.SCARD_SHARE_SHARED, PROTOCOL.SCARD_PROTOCOL_T0orT1);
                        ok = true;
                    }
                    catch (Exception ex)
                    {
                        errs.Add($"{ex.Message}");
                    }
                }
                else
                {
                    var readers = m_iCard.ListReaders();
                    foreach (var reader in readers)
                    {
                        try
                        {
                            m_iCard.Connect(reader, SHARE.SCARD_SHARE_SHARED, PROTOCOL.SCARD_PROTOCOL_T0orT1);
                            factoryType = reader;
                            ok = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            errs.Add($"{ex.Message}");
                        }
                    }
                }
                if (!ok)
                {
                    throw new Exception("Error while connecting to card, see inner exception", new Exception(string.Join(", ", errs)));
                }
                if (!string.IsNullOrEmpty(factoryType))
                {
                    // A name equal to the exact literal maps to the first reader type, any other
                    // name containing the substring maps to the second, and any name without it
                    // maps to the third.
                    if (factoryType.Contains("OMNIKEY"))
                    {
                        if (factoryType == "OMNIKEY CardMan 3x21 0")
                        {
                            CardReaderType = CardReaderType.OMNIKEY_3x21_0;
                        }
                        else
                        {
                            CardReaderType = CardReaderType.OMNIKEY_3x21_1;
                        }
                    }
                    else
                    {
                        //VELDEVEX_SDK_SCR3310
                        CardReaderType = CardReaderType.VELDEVEX_SDK_SCR3310;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// With useP2, p1 and p2 are parsed separately, as hex when isHex is set and as decimal
        /// otherwise. Without it, p1 is a decimal byte offset split across P1 (high byte) and P2
        /// (low byte), and p2 is ignored. le is always decimal, so values above 255 throw.
        /// </summary>
        private APDUParam BuildParam(string p1, string p2, string le, string data, bool useP2 = false, bool isHex = false)
        {
            byte tP1, tP2, tLe;
            if (useP2)
            {
                if (isHex)
                {
                    tP1 = byte.Parse(p1, System.Globalization.NumberStyles.AllowHexSpecifier);
                    tP2 = byte.Parse(p2, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else
                {
                    tP1 = Convert.ToByte(p1);
                    tP2 = Convert.ToByte(p2);
                }
            }
            else
            {
                // On a little-endian machine GetBytes puts the low byte first: offset 2320
                // (0x0910) gives b = {0x10, 0x09}, so P1 = 0x09 and P2 = 0x10. Offsets above 32767
                // overflow Convert.ToInt16 and throw.
                byte[] b = BitConverter.GetBytes(Convert.ToInt16(p1));
                tP1 = b[1];
                tP2 = b[0];
            }
            tLe = byte.Parse(le);
            var param = new APDUParam { P1 = tP1, P2 = tP2, Le = tLe };
            ApduParam = param.Clone();

            param.Data = CardHelper.ToDigitsBytes(data);

            return param;
        }

        public byte[] KeyForEncrypt { get; set; } = new byte[16];

        /// <summary>
        /// Stays Undefined until ConnectReader sets it from the reader name.
        /// </summary>
        public CardReaderType CardReaderType { get; set; } = CardReaderType.Undefined;

        public CardConnectionType CardConnectionType { get; set; } = CardConnectionType.Undefined;

        private List<string> log = null;
        private CardManagementErrors errorMessage = CardManagementErrors.None;

        public DualInterfaceCardReader()
        {
            Offest = 0;
        }

        /// <summary>
        /// interfaceName pins the reader that ConnectReader will try, so the reader list is
        /// skipped.
        /// </summary>
        public DualInterfaceCardReader(string interfaceName, CardConnectionType cardConnectionType)
        {
            Offest = 0;
            factoryType = interfaceName;
            CardConnectionType = cardConnectionType;
        }

        public string GetName()
        {
            return factoryType;
        }

        /// <summary>
        /// Card and ApduPlayer are created on the first call and reused, so later calls reconnect
        /// the same Card object; the player is built with ApduList.xml from the application's base
        /// directory.
        /// </summary>
        public void Connect()
        {
            if (Card == null)
                Card = new CardNative();

            ConnectReader(Card);
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string listPath = Path.Combine(baseDirectory, "ApduList.xml");

            if (ApduPlayer == null)
            {
                ApduPlayer = new APDUPlayer(listPath, Card);
            }

            byte[] ATR = Card.GetAttribute(SCARD_ATTR_VALUE.ATR_STRING);


            // The applet select uses explicit decimal P1 = 4, P2 = 0 and Le = 9; only the next two
            // selects have their status checked.
            APDUResponse Resp = ApduPlayer.ProcessCommand("Select Applet", BuildParam("4", "0", "9", "AE0200000000010000", true, false));
            Resp = ApduPlayer.ProcessCommand("Select MF", BuildParam("0", "0", "2", "3F00"));
            // Status is compared as four uppercase hex digits, e.g. 0x9000 gives "9000". Any other
            // value throws, leaving CurrentState unchanged.
            if (string.Format("{0:X04}", Resp.Status) != "9000")
            {
                throw new ApduCommandException("Failed to select master file", string.Format("{0:X04}", Resp.Status));
            }

            Resp = ApduPlayer.ProcessCommand("Select File", BuildParam("0", "0", "2", "3040"));
            if (string.Format("{0:X04}", Resp.Status) != "9000")
            {
                throw new ApduCommandException("Failed to select file", string.Format("{0:X04}", Resp.Status));
            }
            CurrentState = ReaderState.Connected;
        }

        /// <summary>
        /// Needs Card from a previous Connect; the finally blocks call this even when Connect threw
        /// after creating Card.
        /// </summary>
        public void Disconnect()
        {
            Card.Disconnect(DISCONNECT.SCARD_UNPOWER_CARD);
            CurrentState = ReaderState.Disconnected;
        }

        /// <summary>
        /// Sections 0 to 31 hold 4 blocks of 16 bytes at (section * 4 + block) * 16, e.g. section 2
        /// block 3 at 176. Sections 32 to 151 hold 16 blocks at 2048 + (section - 32) * 256 + block
        /// * 16, e.g. section 33 block 1 at 2320. The last, section 151 block 15, is 32752, still
        /// within BuildParam's Int16 range. Higher sections give an empty table, and any exception
        /// gives null.
        /// </summary>
        public Hashtable Read(byte SectionNumber)
        {
            try
            {
                Hashtable ht = new Hashtable(6);
                if (SectionNumber <= 151)
                {
                    #region
                    if (SectionNumber > 31)
                    {
                        for (int blockIdx = 0; blockIdx < 16; blockIdx++)
                        {
                            var offset = 2048 + (((SectionNumber - 32) * 256) + (blockIdx * 16));
                            APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam(offset.ToString(), "0", "16", ""));

                            if (resp.Data != null)
                            {
                                StringBuilder sb = new StringBuilder(resp.Data.Length * 2);
                                for (int i = 0; i < resp.Data.Length; i++)
                                    sb.AppendFormat("{0:X02}", resp.Data[i]);

                                // Keys are block indexes "0" to "15". Replace returns the same
                                // StringBuilder, so values are StringBuilder objects with two hex
                                // digits per byte, and a block with no data gets no key.
                                ht[blockIdx.ToString()] = sb.Replace(" ", "");
                            }
                        }
                    }
                    else
                    {
                        for (int blockIdx = 0; blockIdx < 4; blockIdx++)
                        {
                            var offset = (SectionNumber * 4 + blockIdx) * 16;
                            APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam(offset.ToString(), "0", "16", ""));

                            if (resp.Data != null)
                            {
                                StringBuilder sb = new StringBuilder(resp.Data.Length * 2);
                                for (int i = 0; i < resp.Data.Length; i++)
                                    sb.AppendFormat("{0:X02}", resp.Data[i]);

                                ht[blockIdx.ToString()] = sb.Replace(" ", "");
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                }
                return ht;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Each call starts at offset 0 and appends each frame at the shared Offest, which is reset
        /// to 0 again after all frames succeed. A failing status throws.
        /// </summary>
        public void Write(IEnumerable<ByteBuffer> data, bool convertHexa = true)
        {
            APDUResponse resp;
            Offest = 0;
            foreach (ByteBuffer frame in data) //Frames
            {
                if (frame.Count >= 500)
                {
                }
                if (convertHexa)
                {
                    resp = null;
                    // Frames over 255 bytes go out in two commands because Le is one byte; the hex
                    // text has two characters per byte, so 255 bytes are 510 characters. A
                    // 300-byte frame at offset 0 writes 255 bytes at 0, then 45 bytes at 255,
                    // leaving Offest at 300. A frame over 510 bytes makes the second length exceed
                    // 255, and byte.Parse throws.
                    if (frame.Count > 255)
                    {
                        for (int part = 0; part < 2; part++)
                        {
                            if (part == 0)
                            {

                                resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(Offest.ToString(), "0", 255.ToString(), frame.AsHexStringLSB.Substring(0, 255 * 2)));
                                Offest += 255;
                            }
                            else
                            {
                                resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(Offest.ToString(), "0", (frame.Count - 255).ToString(), frame.AsHexStringLSB.Substring(255 * 2, (frame.Count - 255) * 2)));
                                Offest += frame.Count - 255;
                            }
                        }

                    }
                    else
                    {
                        resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(Offest.ToString(), "0", frame.Count.ToString(), frame.AsHexStringLSB));
                        Offest += frame.Count;
                    }
                }
                else
                {
                    resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(Offest.ToString(), "0", (frame.Count / 2).ToString(), frame.ToString()));
                    // When convertHexa is false, the frame text is treated as hex, so the length
                    // and the byte offset's advance are half the character count.
                    Offest += (frame.Count) / 2;
                }

                // resp holds the frame's last command, so for a split frame this checks the second
                // part.
                if (string.Format("{0:X04}", resp.Status) != "9000") throw new Exception("");
            }
            Offest = 0;

        }

        /// <summary>
        /// Writes one 16-byte block at the offset Read uses for its section and block. The value is
        /// zero-padded to 32 hex characters. It returns 0 on success and 1 on a status error or
        /// exception.
        /// </summary>
        public int Write(byte SectionNumber, int BlockNumber, Hashtable HtData)
        {
            try
            {
                #region
                // Same offset formula as Read(byte), so a block read from a section and index is
                // written back to the same place.
                var offset = SectionNumber > 31 ? 2048 + ((SectionNumber - 32) * 256) + (BlockNumber * 16) : (SectionNumber * 4 + BlockNumber) * 16;


                // A missing key makes ToString throw on null, which the catch turns into 1; a
                // 32-character value gives Le 16.
                var data = GeneralUtility.CompleteWithZeros(HtData[BlockNumber.ToString()].ToString(), 32);

                APDUResponse resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(offset.ToString(), "0", (data.Length / 2).ToString(), data));

                if (string.Format("{0:X04}", resp.Status) != "9000") return 1;

                #endregion
            }
            catch (Exception ex)
            {
                return 1;
            }

            return 0;
        }

        public string GetRFIDUniqueIDFrame()
        {
            // p1 "00" takes the offset path, giving P1 = P2 = 0, and Le "10" is decimal 10. Needs
            // a prior Connect; a non-9000 status gives an empty string.
            APDUResponse resp = ApduPlayer.ProcessCommand("Get UniqueID", BuildParam("00", "00", "10", "", false, false));

            if (string.Format("{0:X04}", resp.Status) != "9000") return "";

            return GeneralUtility.ToHexString(resp.Data);
        }


        /// <summary>
        /// Get card type.
        /// </summary>
        /// <param name="cardType">Set to 1 when the card returns data</param>
        /// <returns>1 for success, -11 otherwise</returns>
        public int GetCardType(ref int cardType)
        {
            try
            {
                int retVal = -11;
                // If Connect throws, the catch returns -11 and the finally still disconnects;
                // cardType keeps the caller's value when no data comes back.
                Connect();

                APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam("0", "0", "10", ""));

                if (resp.Data != null && resp.Data.Length > 0)
                {
                    cardType = 1;
                    retVal = 1;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                return -11;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Reads size bytes from offset 0, first in full 255-byte commands and then one command for
        /// the remainder. The bytes are collected as hex text and converted back to bytes. When
        /// size is below 255 the loop does not run and index stays 0, so one command reads
        /// everything; when size is a multiple of 255 no tail command is sent. A failing tail read
        /// is printed and the bytes read so far are still returned; any other exception is printed
        /// and gives null.
        /// </summary>
        public byte[] Read(int size, string vendor = "")
        {
            int index = 0;
            try
            {
                StringBuilder strBuilder = new StringBuilder();

                Connect();

                for (int i = 0; i + 255 <= size; i = i + 255)
                {
                    index = i + 255;
                    APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam(i.ToString(), "0", "255", ""));

                    if (resp.Data != null)
                    {
                        for (int j = 0; j < resp.Data.Length; j++)
                            strBuilder.AppendFormat("{0:X02}", resp.Data[j]);
                    }
                }

                try
                {
                    // After the loop, index is where the whole 255-byte steps end. For size=600 the
                    // steps read 0..509, and bytes 510..599 are read here with Le=90.
                    if (index < size)
                    {
                        APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam(index.ToString(), "0", Convert.ToString(size - index), ""));

                        if (resp.Data != null)
                        {
                            for (int j = 0; j < resp.Data.Length; j++)
                                strBuilder.AppendFormat("{0:X02}", resp.Data[j]);
                        }
                    }
                }
                catch (Exception exLastBlock)
                {
                    Console.WriteLine("-- Exception Last Block -------------------------------");
                    Console.WriteLine($"Index : {index}");
                    Console.WriteLine($"Size : {size}");
                    Console.WriteLine(exLastBlock.ToString());
                    Console.WriteLine(exLastBlock.Message.ToString());
                    Console.WriteLine(exLastBlock.StackTrace.ToString());
                    Console.WriteLine("-------------------------------------------------------");
                }


                return GeneralUtility.ToDigitsBytes(strBuilder.ToString().Replace(" ", ""));
            }
            catch (Exception ex)
            {
                Console.WriteLine("-- Exception ----------------------------------------------");
                Console.WriteLine($"Index : {index}");
                Console.WriteLine($"Size : {size}");
                Console.WriteLine(ex.ToString());
                Console.WriteLine(ex.Message.ToString());
                Console.WriteLine(ex.StackTrace.ToString());
                Console.WriteLine("-------------------------------------------------------");
                return null;
            }
            finally
            {
                Disconnect();
            }
        }

        public bool Write(byte[] AllBytes)
        {
            try
            {
                Connect();

                string str = GeneralUtility.ToHexString(AllBytes);
                // Data of 32640 bytes or more is cut to its first 32640 bytes, which is 65280 hex
                // characters.
                if (AllBytes.Length < (255 * 128))
                {
                    str = GeneralUtility.ToHexString(AllBytes);
                }
                else
                {
                    str = str.Substring(0, 255 * 256);
                }

                string strCRC = "";

                APDUParam prm;
                APDUResponse resp;


                // Under 128 bytes: with at least 80 bytes, bytes 0 to 63 go to offset 0, bytes 64
                // to 79 are held back, and bytes 80 onward go to offset 80. With fewer than 80
                // bytes everything is written at 0, but strCRC stays empty, so the method ends
                // with false.
                if (str.Length < 256)
                {
                    if (str.Length >= 160)
                    {
                        strCRC = str.Substring(128, 32);

                        prm = BuildParam(0.ToString(), "0", (64).ToString(), str.Substring(0, 128));
                        resp = ApduPlayer.ProcessCommand("Update Binary", prm);

                        if (string.Format("{0:X04}", resp.Status) != "9000") return false;

                        prm = BuildParam((80).ToString(), "0", ((str.Length / 2) - 80).ToString(), str.Substring(160));
                        resp = ApduPlayer.ProcessCommand("Update Binary", prm);

                        if (string.Format("{0:X04}", resp.Status) != "9000") return false;
                    }
                    else
                    {
                        resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam(0.ToString(), "0", (str.Length / 2).ToString(), str));

                        if (string.Format("{0:X04}", resp.Status) != "9000") return false;
                    }
                }
                else
                {
                    // From 128 bytes on, the text is cut into 510-character (255-byte) chunks. The
                    // first chunk is split as above, e.g. 255 bytes give 64 at offset 0 and 175 at
                    // offset 80. Each later chunk goes to i / 2, so the chunk at character 510
                    // starts at byte 255, and a 300-byte input ends with 45 bytes there.
                    for (int i = 0; i < str.Length; i = i + 510)
                    {
                        var signature = str.Substring(i, (i + 510) > str.Length ? str.Length - i : 510);

                        if (i == 0)
                        {
                            strCRC = signature.Substring(128, 32);

                            prm = BuildParam(0.ToString(), "0", (64).ToString(), signature.Substring(0, 128));
                            resp = ApduPlayer.ProcessCommand("Update Binary", prm);

                            if (string.Format("{0:X04}", resp.Status) != "9000") return false;

                            prm = BuildParam((80).ToString(), "0", ((signature.Length / 2) - 80).ToString(), signature.Substring(160));
                            resp = ApduPlayer.ProcessCommand("Update Binary", prm);

                            if (string.Format("{0:X04}", resp.Status) != "9000") return false;
                        }
                        else
                        {
                            resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam((i / 2).ToString(), "0", (signature.Length / 2).ToString(), signature));
                            if (string.Format("{0:X04}", resp.Status) != "9000") return false;
                        }
                    }
                }

                // The held bytes 64 to 79, 32 hex characters, are written at offset 64 only after
                // all other writes passed; without them the result is false.
                if (strCRC != null && strCRC.Length == 32)
                {
                    prm = BuildParam("64", "0", "16", strCRC);
                    resp = ApduPlayer.ProcessCommand("Update Binary", prm);
                    if (string.Format("{0:X04}", resp.Status) != "9000") return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                Disconnect();
            }

            return true;
        }

        public void SetCardKey(string cardKey) { }

        /// <summary>
        /// Writes 32640 zero bytes from offset 0 in 255-byte commands and disconnects in every
        /// case. A failing status on a chunk starting below hex index 16000, byte offset 8000,
        /// gives false, e.g. the chunk at i = 15810 (offset 7905). At or beyond it, e.g. the chunk
        /// at i = 16320 (offset 8160), the loop stops and the result is true.
        /// </summary>
        public bool FormatCard(int CardSize)
        {
            try
            {
                Connect();

                string str = GeneralUtility.ToHexString(new byte[255 * 128]);
                for (int i = 0; i < str.Length; i = i + 510)
                {
                    var signature = str.Substring(i, (i + 510) > str.Length ? str.Length - i : 510);

                    APDUResponse resp = ApduPlayer.ProcessCommand("Update Binary", BuildParam((i / 2).ToString(), "0", (signature.Length / 2).ToString(), signature));

                    if (string.Format("{0:X04}", resp.Status) != "9000")
                    {
                        if (i < 16000)
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                Disconnect();
            }

            return true;
        }

        /// <summary>
        /// Always returns true and sets block to null without touching the card.
        /// </summary>
        public bool IsNewCard(out string block)
        {
            block = null;

            return true;
        }



        /// <summary>
        /// Reads section 0 as Read(byte) does, blocks at 0, 16, 32 and 48, but without a catch, so
        /// failures, and a null ApduPlayer before Connect, throw to the caller.
        /// </summary>
        public Hashtable IReadSectorZero()
        {
            Hashtable ht = new Hashtable(6);
            for (int blockIdx = 0; blockIdx < 4; blockIdx++)
            {
                var offset = blockIdx * 16;
                APDUResponse resp = ApduPlayer.ProcessCommand("Read Binary", BuildParam(offset.ToString(), "0", "16", ""));

                if (resp.Data != null)
                {
                    StringBuilder sb = new StringBuilder(resp.Data.Length * 2);
                    for (int i = 0; i < resp.Data.Length; i++)
                        sb.AppendFormat("{0:X02}", resp.Data[i]);

                    ht[blockIdx.ToString()] = sb.Replace(" ", "");
                }
            }
            return ht;
        }




        public List<string> GetLog(ref CardManagementErrors errorMsg)
        {
            errorMsg = errorMessage;
            return log;
        }

        /// <summary>
        /// Writes one line per entry in the player's log: the command's header fields and data as
        /// hex, then the four-digit status and any response data. Before Connect, ApduPlayer is
        /// null and this throws.
        /// </summary>
        public string GetApduLog()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Apdu Log");
            foreach (var item in ApduPlayer.Log)
            {
                var tempData = "";
                if (item.ApduResp.Data != null)
                {
                    tempData = GeneralUtility.ToHexString(item.ApduResp.Data);
                }
                sb.AppendLine("ApduCmd:" + GeneralUtility.ToHexString(item.ApduCmd.Class) + GeneralUtility.ToHexString(item.ApduCmd.Ins) + GeneralUtility.ToHexString(item.ApduCmd.P1) + GeneralUtility.ToHexString(item.ApduCmd.P2) + GeneralUtility.ToHexString(item.ApduCmd.Le) + GeneralUtility.ToHexString(item.ApduCmd.Data) + ",     ApduResp:" + string.Format("{0:X04}", item.ApduResp.Status) + ", Data:" + tempData);
            }
            sb.AppendLine("Apdu Log");
            return sb.ToString();
        }

        /// <summary>
        /// This and every member after it in the class throw NotSupportedException.
        /// </summary>
        public string GetCardType()
        {
            throw new NotSupportedException();
        }

        public bool PresentPin(string Pin)
        {
            throw new NotSupportedException();
        }

        public bool ChangePin(string OldPinst, string NewPinst)
        {
            throw new NotSupportedException();
        }

        public string ReadCardVendor()
        {
            throw new NotSupportedException();
        }

        public bool Write(byte[] dataBuffer, string cardType, byte[] Signaturekey, string vendorId = "")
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
