/*
 * Drives a memory card through a VeldevexReader held in baseReader, mapping the base-class
 * operations onto PIN tests, string reads and writes at fixed addresses, and PIN changes. Write
 * and FormatCard present oldPassword and write their regions in a fixed order. They give up with
 * false at the first failed step, then present the PIN again and change it, to newPassword or to
 * "ffff" respectively. Connect and Disconnect share the IsOperationCompleted flag: a failed
 * Connect sets it, and Disconnect acts, and clears it, only while it is set. Every read passes
 * through ReadFromCard, which re-encodes the device data as uppercase hex before any caller sees
 * it.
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

namespace Prirovio.CardManager.CardReaders.Receiver.SmartReaders
{
    /// <summary>
    /// Reader for Veldevex devices. The card protocol matches CircleSmartReader, except for how it
    /// connects and disconnects, how read data is normalised, how the key is parsed, and the
    /// address used for the blank-card check.
    /// </summary>
    public class VeldevexSmartReader : BaseCardsReader
    {
        public override CardReaderType CardReaderType { get; set; } = CardReaderType.VirtualCardReaer;
        public override CardConnectionType CardConnectionType { get; set; } = CardConnectionType.CONNECT;
        /// <summary>
        /// PIN presented before each write; SetCardKey replaces it with the key text exactly as
        /// given.
        /// </summary>
        private string oldPassword = "FFFF";
        /// <summary>
        /// PIN that Write sets on the card once all its writes succeed.
        /// </summary>
        private string newPassword = "FFFF";

        /// <summary>
        /// Binds to interface 0; a bare new VeldevexSmartReader() resolves to this constructor, not
        /// the one with optional parameters.
        /// </summary>
        public VeldevexSmartReader() : base()
        {
            baseReader = new VeldevexReader(0);
        }
        /// <summary>
        /// With a negative index no reader is created here and the requested cardReaderType is not
        /// applied.
        /// </summary>
        public VeldevexSmartReader(int interfaceIndex = -1,CardReaderType cardReaderType = CardReaderType.VirtualCardReaer) : base()
        {
            if (interfaceIndex >= 0)
            {
                baseReader = new VeldevexReader(interfaceIndex);
                CardReaderType = cardReaderType;
            }
        }

        /// <summary>
        /// Compares the registry's default locale and MACCP code page with en_us and Roman and
        /// reports through the ref parameters. A mismatch sets errorMsg only when both values parse
        /// as enum values, and any exception replaces errorMsg with its message. logMessages always
        /// receives the log gathered so far.
        /// </summary>
        private void CheckSystemRegionSettings
                                            (ref List<string> logMessages, ref string errorMsg)
        {
            errorMsg = null; logMessages = null;
            List<string> tempLog = new List<string>();
            try
            {
                tempLog.Add("Identify CodePage MACCP from Registry");
                // Returns the given default when the value name is absent, but null when the key
                // itself is absent; ToString on that null throws and lands in the catch.
                object LangInt32Id = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Nls\\Locale", "(Default)", string.Format("{0}", 1033));
                tempLog.Add(string.Format("Registry Default Locale Language Id value {0}", LangInt32Id));
                object MACCPObj = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Nls\\CodePage", "MACCP", string.Format("{0}", 10000));
                tempLog.Add(string.Format("Registry current MACCP value {0}", MACCPObj));
                uint CheckUintId;
                // A failed hex parse leaves CheckUintId at 0; on success the value is turned into
                // decimal text for the enum parse, e.g. "409" becomes "1033".
                uint.TryParse(LangInt32Id.ToString(), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out CheckUintId);
                int CheckZeroValue = 0;
                LanguageId LangRegVal;
                bool isCorrectLangRegKey = Enum.TryParse(CheckUintId.ToString(), out LangRegVal);
                CheckZeroValue += (isCorrectLangRegKey == true ? 0 : 1);
                MACCP MACCPRegVal;
                bool isCorrectMACCPRegKey = Enum.TryParse(MACCPObj.ToString(), out MACCPRegVal);
                CheckZeroValue += (isCorrectMACCPRegKey == true ? 0 : 1);
                // Both parses must have succeeded (CheckZeroValue 0) and at least one value must
                // differ from the expected pair.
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
            // The address is cast to Int16 and the data sent as a hex string; only a 0 status
            // counts as written.
            var status =  baseReader.DoWriteCard((Int16)BeginAdress, GeneralUtility.ToHexString(BytesToWrite));
            return status == 0;
        }

        /// <summary>
        /// Count comes first and start second, the reverse of DoReadCard.
        /// </summary>
        private string ReadFromCard(Int32 BytesToRead, Int32 StartPosition)
        {
            string readData = "";
            readData = baseReader.DoReadCard((Int16)StartPosition, BytesToRead);
            // The device string is converted to bytes and rebuilt with two uppercase hex digits
            // per byte, so callers always get uppercase text of that shape.
            var bytes = GeneralUtility.ToDigitsBytes(readData);
            readData = ""; 
            for (int i = 0; i < bytes.Length; i++)
                readData += bytes[i].ToString("X2");
            return readData;
        }

        #region Iface Methods
        /// <summary>
        /// Connects only for this query; any exception, a failed Connect included, gives an empty
        /// string, and Disconnect runs in the finally block on every path.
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
        /// Success is a 0 status from DoConnectToMemCard. On failure IsOperationCompleted is set,
        /// so the following Disconnect will act, and the exception is rethrown to the caller.
        /// </summary>
        public override void Connect()
        {
            try
            {
                bool lStatus = baseReader.DoConnectToMemCard() == 0;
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
        /// Runs only while IsOperationCompleted is set, and clears the flag whether or not the
        /// device disconnects; the state becomes E_DISCONNECTED only on a 0 status. Exceptions are
        /// swallowed, so GetCardType's finally block cannot replace its result.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (IsOperationCompleted == true)
                {
                    var lStatus = baseReader.DisconnectSmart() == 0;           
                    IsOperationCompleted = false;
                    if (lStatus == true)
                    {
                        CurrentState = ReaderState.E_DISCONNECTED;
                    }               
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The same fixed hex frame for every card, with no card access.
        /// </summary>
        public override string GetRFIDUniqueIDFrame()
        {
            return "4E6F556E697175654964";
        }
        /// <summary>
        /// Reads from address 0 and caps requests of 0x400 bytes or more at 1021. Because
        /// ReadFromCard yields two characters per byte, a 1024-byte request returns 2042
        /// characters, and the six '0' characters bring it to 2048. Empty data or an exception
        /// gives null.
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
        /// Sequence: present oldPassword, write bytes 4-5 at address 4, write the body in chunks
        /// from address 27, write 13 bytes at address 8, present again, then change to newPassword.
        /// A failure at any step, or an exception, returns false.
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
                    // For a 1024-byte buffer this takes offsets 27 through 1018.
                    var data = dataBuffer.Skip(27).Take(dataBuffer.Length - 32).ToArray();
                    var address = 27; var maxBlock = 255;
                    // For 992 bytes, the last chunk is 992 - 765 = 227 bytes.
                    var remainData = data.Length;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < 3)
                        {
                            // The address stays 27 for the first chunk and then advances by 255:
                            // 282, 537, 792.
                            address += (i != 0) ? maxBlock : 0;
                            result = WriteToCard(address, data.Skip(i * maxBlock).Take(0xff).ToArray());
                            if (!result)
                                return false;
                            // Drops below zero when data holds fewer than 765 bytes; Take then
                            // gives an empty array for the final chunk.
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

                    // Bytes 8 to 20 of the buffer go to address 8 after the body.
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
        /// A key of exactly 9 characters such as "1234|5678" is split on '|', and its first two
        /// parts become the PINs with no decoding. Other lengths leave the PINs as they were, and a
        /// null key resets both to "FFFF".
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
                        oldPassword = keys[0];
                        newPassword = keys[1];
                    }
                }
            }
            catch
            {
                oldPassword = newPassword = "FFFF";
            }
        }

        /// <summary>
        /// Reads 2 bytes at address 4, where Write and FormatCard put their two-byte field, which
        /// FormatCard fills with 0xFF. Only an exact "FFFF" counts as new, and block stays null if
        /// the read throws.
        /// </summary>
        public override bool IsNewCard(out string block)
        {
            block = null;
            try
            {
                    block = ReadFromCard(2, 4);
                return block == "FFFF";
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The fixed second argument 2L goes to the device with the PIN; a 0 status means it was
        /// accepted.
        /// </summary>
        public override bool PresentPin(string Pin)
        {
            return baseReader.DoPinTest(Pin, 2L) == 0;
        }

        /// <summary>
        /// Only a 0 status from the device counts as a changed PIN.
        /// </summary>
        public override bool ChangePin(string OldPinst, string NewPinst)
        {
            var status = baseReader.DoChangePin(OldPinst, NewPinst) == 0;            
            return status;
        }

        /// <summary>
        /// Presents oldPassword, then fills three regions with 0xFF: 2 bytes at address 4, 970
        /// bytes at address 32 and 15 bytes at address 8. It presents the PIN again and sets it to
        /// lowercase "ffff". Returns false on any failed step or exception.
        /// </summary>
        public override bool FormatCard(int CardSize)
        {
            try
            {
                byte[] dataToWrite = new byte[15];
                for (int i = 0; i < dataToWrite.Length; i++)
                {
                    // Convert.ToByte("ff", 16) is 255, so each byte written is 0xFF.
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
