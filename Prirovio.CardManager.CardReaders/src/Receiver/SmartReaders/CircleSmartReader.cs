/*
 * Drives a memory card through a CircleReader held in baseReader, turning the base-class card
 * operations into PIN tests, string reads and writes at fixed card addresses, and PIN changes.
 * Write and FormatCard first present oldPassword and then write their regions in a fixed order.
 * They stop with false at the first failed step, then present the PIN again and change it: to
 * newPassword after Write, to "ffff" after FormatCard. SetCardKey must run before either of them
 * for a PIN other than the "FFFF" default to be used. GetCardType opens and closes its own
 * connection; the other card operations use baseReader as it stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirovio.CardManager.CardReaders.Receiver.RegistryData;
using Prirovio.Veldevex.VeldevexReaders;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Reader;
using Prirovio.CardManager.Infrastructure;
using System.Globalization;
using Microsoft.Win32;
using Prirovio.Veldevex;

namespace Prirovio.CardManager.CardReaders.Receiver.SmartReaders
{
    /// <summary>
    /// Talks to the card only through baseReader, whose calls return strings or an integer status
    /// in which 0 means success.
    /// </summary>
    public class CircleSmartReader : BaseCardsReader
    {
        public override CardReaderType CardReaderType { get; set; } = CardReaderType.VirtualCardReaer;
        public override CardConnectionType CardConnectionType { get; set; } = CardConnectionType.PCSC_CONNECT;
        /// <summary>
        /// PIN presented before every write; SetCardKey replaces it and resets it to "FFFF" when a
        /// key cannot be decoded.
        /// </summary>
        private string oldPassword = "FFFF";
        /// <summary>
        /// PIN that Write puts on the card after all its writes succeed; FormatCard sets "ffff"
        /// instead.
        /// </summary>
        private string newPassword = "FFFF";

        /// <summary>
        /// Binds to interface 0; a bare new CircleSmartReader() resolves to this constructor rather
        /// than the one with optional parameters.
        /// </summary>
        public CircleSmartReader() : base()
        {
            baseReader = new CircleReader(0);
        }
        /// <summary>
        /// A negative index creates no CircleReader here, so baseReader and CardReaderType keep
        /// what the base constructor and property initialisers gave them.
        /// </summary>
        public CircleSmartReader(int interfaceIndex = -1,CardReaderType cardReaderType = CardReaderType.VirtualCardReaer) : base()
        {
            if (interfaceIndex >= 0)
            {
                baseReader = new CircleReader(interfaceIndex);
                CardReaderType = cardReaderType;
            }
        }

        /// <summary>
        /// Checks that the default locale parses to en_us and the MACCP code page to Roman.
        /// errorMsg stays null when the check passes or when either value fails to parse, and
        /// logMessages receives the collected log even after an exception.
        /// </summary>
        private void CheckSystemRegionSettings
                                            (ref List<string> logMessages, ref string errorMsg)
        {
            errorMsg = null; logMessages = null;
            List<string> tempLog = new List<string>();
            try
            {
                tempLog.Add("Identify CodePage MACCP from Registry");
                // Registry.GetValue returns the given default when the value name is missing but
                // null when the key is missing; a null then fails at ToString and is reported
                // through the catch.
                object LangInt32Id = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Nls\\Locale", "(Default)", string.Format("{0}", 1033));
                tempLog.Add(string.Format("Registry Default Locale Language Id value {0}", LangInt32Id));
                object MACCPObj = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Nls\\CodePage", "MACCP", string.Format("{0}", 10000));
                tempLog.Add(string.Format("Registry current MACCP value {0}", MACCPObj));
                uint CheckUintId;
                // The locale is read as hex text and, if that parse fails, CheckUintId stays 0;
                // the uint is then re-rendered in decimal for the enum parse, e.g. hex "409"
                // becomes "1033".
                uint.TryParse(LangInt32Id.ToString(), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out CheckUintId);
                int CheckZeroValue = 0;
                LanguageId LangRegVal;
                bool isCorrectLangRegKey = Enum.TryParse(CheckUintId.ToString(), out LangRegVal);
                CheckZeroValue += (isCorrectLangRegKey == true ? 0 : 1);
                MACCP MACCPRegVal;
                bool isCorrectMACCPRegKey = Enum.TryParse(MACCPObj.ToString(), out MACCPRegVal);
                CheckZeroValue += (isCorrectMACCPRegKey == true ? 0 : 1);
                // CheckZeroValue counts failed enum parses, so the warning is set only when both
                // parsed and at least one differs from the expected pair.
                if ((CheckZeroValue == 0) && (LangRegVal != LanguageId.en_us || MACCPRegVal != MACCP.Roman))
                {
                    errorMsg = "Cannot write on Smart Cards, Please set Language for non-Unicode programs " +
                        "to \"English (United States)\" in Region - Administrative - Change system locale...";
                }

            }
            catch (Exception ex)
            {
                errorMsg = "Failed to get Language for non-Unicode programs, " + ex.Message;
            }
            logMessages = tempLog;
        }

        private bool WriteToCard(Int32 BeginAdress, byte[] BytesToWrite)
        {
            // The address is narrowed to Int16 and the bytes are sent as a hex string; every
            // address this class uses is well inside Int16 range.
            var status = baseReader.DoWriteCard((Int16)BeginAdress, GeneralUtility.ToHexString(BytesToWrite));
            return status == 0;
        }

        /// <summary>
        /// Count comes first and start second, the reverse of DoReadCard's order; the device string
        /// is returned as it arrives.
        /// </summary>
        private string ReadFromCard(Int32 BytesToRead, Int32 StartPosition)
        {
            string readData = "";
            readData = baseReader.DoReadCard((Int16)StartPosition, BytesToRead);
            return readData;
        }

        #region Iface Methods
        /// <summary>
        /// Any exception, including a failed Connect, yields an empty string, and the finally block
        /// runs Disconnect on every path.
        /// </summary>
        public override string GetCardType()
        {
            try
            {
                InitReader();
                if (baseReader != null)
                {
                    Connect();
                    return (baseReader.GetCardType());
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                return "";
            }
            finally
            {
                Disconnect();
            }
        }
        /// <summary>
        /// On failure IsOperationCompleted is set before the exception is thrown, and the catch
        /// rethrows it, so callers always see the failure.
        /// </summary>
        public override void Connect()
        {
            try
            {
                bool lStatus = false;
                lStatus = baseReader.ConnectExclusive();
                if (lStatus == true)
                {
                    CurrentState = ReaderState.E_CONNECTED;
                }
                else
                {
                    IsOperationCompleted = true;                    
                    throw new Exception("Couldn't connect to card/reader");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Acts only while IsConnected is true and moves to E_DISCONNECTED only if the device
        /// confirms; exceptions are swallowed, so a disconnect error never replaces GetCardType's
        /// result.
        /// </summary>
        public override void Disconnect()
        {
            bool lStatus = false;
            try
            {
                if ((IsConnected == true))
                {
                    lStatus = baseReader.Disconnect();
                    if (lStatus == true)
                    {
                        CurrentState = ReaderState.E_DISCONNECTED;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns the same fixed hex frame for every card; nothing is read from the card.
        /// </summary>
        public override string GetRFIDUniqueIDFrame()
        {
            return "4E6F556E697175654964";
        }
        /// <summary>
        /// Reads from address 0 with requests of 0x400 or more capped at 1021 bytes. If the string
        /// holds fewer than size*2 characters, six '0' characters are appended: for size 1024, 1021
        /// bytes at two characters each give 2042 characters, and padding brings them to 2048. Null
        /// or empty data and any exception both give null.
        /// </summary>
        public override byte[] Read(int size, string vendor = "")
        {
            try
            {
                var readingSize = size >= 0x400 ? 1021 : size; //checksum 6 bytes
                var iread = ReadFromCard(readingSize, 0);
                if (!string.IsNullOrEmpty(iread))
                    if (iread.Length < size * 2)
                        iread += new string('0', 6);
                return !string.IsNullOrEmpty(iread) ? GeneralUtility.ToDigitsBytes(iread) : null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Writes bytes 4-5 at address 4, the body from address 27 in four chunks, then 13 bytes at
        /// address 8. Any failed write, rejected PIN or exception returns false; true comes only
        /// from the final ChangePin.
        /// </summary>
        public override bool Write(byte[] dataBuffer)
        {
            try
            {
                bool result = PresentPin(oldPassword);
                if (result)
                {
                    result = WriteToCard(4, dataBuffer.Skip(4).Take(2).ToArray());
                    if (!result)
                        return false;
                    // The body starts at offset 27 and is dataBuffer.Length - 32 bytes long,
                    // capped by what remains after the skip.
                    var data = dataBuffer.Skip(27).Take(dataBuffer.Length - 32).ToArray();
                    var address = 27; var maxBlock = 255;
                    // Starts at data.Length. For 992 bytes: 992 - 3 × 255 = 227 bytes go into
                    // the fourth chunk.
                    var remainData = data.Length;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 3)
                        {
                            // The first chunk lands at 27 and each later one 255 further on: 27,
                            // 282, 537, 792.
                            address += (i != 0) ? maxBlock : 0;
                            result = WriteToCard(address, data.Skip(i * maxBlock).Take(0xff).ToArray());
                            if (!result)
                                return false;
                            // For data shorter than 765 bytes this goes negative, and Take with a
                            // negative count yields an empty array for the last write.
                            remainData -= 0xff;
                        }
                        else
                        {
                            address += (i != 0) ? maxBlock : 0;
                            result = WriteToCard(address, data.Skip(i * maxBlock).Take(remainData).ToArray());
                            if (!result)
                                return false;
                        }
                    }

                    // Bytes 8 to 20 of the buffer go to address 8, after the body has been
                    // written.
                    result = WriteToCard(8, dataBuffer.Skip(8).Take(13).ToArray());
                    if (!result)
                        return false;

                    if (PresentPin(oldPassword))
                        return ChangePin(oldPassword, newPassword);
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Only a key of exactly 9 characters is used, split on '|'. The first two parts are each
        /// Base64-decoded and rendered as uppercase hex without dashes; a 4-character part ending
        /// in one '=' decodes to two bytes, giving a 4-digit PIN. Any other length leaves both PINs
        /// unchanged, while a null key or invalid Base64 resets both to "FFFF".
        /// </summary>
        public override void SetCardKey(string cardKey)
        {
            try
            {
                if (cardKey.Length == 9)
                {
                    string[] keys = cardKey.Split('|');
                    if (keys.Length > 1)
                    {
                        oldPassword = BitConverter.ToString(Convert.FromBase64String(keys[0])).Replace("-", "");
                        newPassword = BitConverter.ToString(Convert.FromBase64String(keys[1])).Replace("-", ""); ;
                    }
                }
            }
            catch
            {
                oldPassword = newPassword = "FFFF";
            }
        }

        /// <summary>
        /// Reads 2 bytes starting at address 3 and reports a blank card only when the string is
        /// exactly "FFFF"; block keeps the raw read, or null if the read threw.
        /// </summary>
        public override bool IsNewCard(out string block)
        {
            block = null;
            try
            {
                    block = ReadFromCard(2, 3);
                return block == "FFFF";
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The PIN is tested with the fixed second argument 2L, and a status of 0 means the device
        /// accepted it.
        /// </summary>
        public override bool PresentPin(string Pin)
        {
            return baseReader.DoPinTest(Pin, 2L) == 0;
        }

        public override bool ChangePin(string OldPinst, string NewPinst)
        {
            var status = baseReader.DoChangePin(OldPinst, NewPinst);
            return status == 0;
        }

        /// <summary>
        /// After presenting oldPassword, fills three regions with 0xFF: 2 bytes at address 4, 970
        /// bytes at address 32 (through 1001) and 15 bytes at address 8. It then presents the PIN
        /// again and changes it to lowercase "ffff". Any failed step or exception returns false.
        /// </summary>
        public override bool FormatCard(int CardSize)
        {
            try
            {
                byte[] dataToWrite = new byte[15];
                for (int i = 0; i < dataToWrite.Length; i++)
                {
                    dataToWrite[i] = Convert.ToByte("ff", 16);
                }

                byte[] prepayment = new byte[2];
                for (int i = 0; i < prepayment.Length; i++)
                {
                    prepayment[i] = Convert.ToByte("ff", 16);
                }

                byte[] orderTransaction = new byte[970];
                for (int i = 0; i < orderTransaction.Length; i++)
                {
                    orderTransaction[i] = Convert.ToByte("ff", 16);
                }

                bool status = PresentPin(oldPassword);
                if (status)
                {
                    status = WriteToCard(4, prepayment);
                    if (!status)
                        return false;
                    status = WriteToCard(32, orderTransaction);
                    if (!status)
                        return false;
                    status = WriteToCard(8, dataToWrite);
                    if (!status)
                        return false;
                  
                    if (PresentPin(oldPassword))
                        return ChangePin(oldPassword, "ffff");                    
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

    }
}
