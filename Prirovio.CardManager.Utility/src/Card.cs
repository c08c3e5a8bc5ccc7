/*
 * Turns card-reader operations into JSON response strings, each carrying a result flag, the
 * assembly's minor version as "code" and a message or error name. ReadUniqueID and ReadCardInfo
 * first copy the supported-readers list into the shared CardReaderInstance, take its reader, then
 * connect, read and disconnect. If a step throws, they disconnect any held reader, reset the
 * shared instance and return a failure object instead of rethrowing. ReadCard parses an optional
 * JSON request and passes its fields on to ReadCardBuffer. Progress and failures are reported
 * through FireActionOccured and FireErrorOccured.
 */
using Newtonsoft.Json;
using Prirovio.CardManager.Infrastructure;
using Prirovio.CardManager.Core.Enums.Card;
using System;
using System.Collections.Generic;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.GemCard;
using System.Reflection;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        /// <summary>
        /// Holds the reader last taken from CardReaderInstance.Instance, so the catch blocks can
        /// still disconnect it after a failure.
        /// </summary>
        Core.Abstractions.ICardReader CardReader;
        private Version _Version;

        public Version Version
        {
            // Fetched once and cached; its Minor part becomes the "code" field of the responses
            // built here.
            get {
                if (_Version == null || _Version is null)
                    _Version = Assembly.GetExecutingAssembly().GetName().Version;
                return _Version; 
            }
        }

        public event ActionOccured OnActionOccured;
        public event ErrorOccured OnErrorOccured;
        /// <summary>
        /// Copied into CardReaderInstance before each reader lookup, so it must be set before
        /// ReadUniqueID or ReadCardInfo is called.
        /// </summary>
        public string _readersSupportedList;

        public string ReadCard(MethodType methodType, string message = "")
        {
            string result = "";
            string mName = "";
            string mvName = "";
            int providerId = -1;

            FireActionOccured("Method Type: " + methodType.ToString());

            try
            {
                // Malformed JSON throws here, outside the inner try, so it reaches the outer
                // catch, resets the reader instance and yields a CardHasBeenRemoved response.
                dynamic cardObject = JsonConvert.DeserializeObject(message);
                try
                {
                    // Failures while pulling fields are swallowed, so reading still goes ahead
                    // with empty type and vendor and providerId -1.
                    if (!string.IsNullOrEmpty(message))
                    {
                        mName = cardObject?.type;
                        mvName = cardObject?.vendor;
                        if (cardObject.meterProvider != null)
                        {
                            // Enum.Parse accepts either a member name or a numeric string, so
                            // "meterProvider" may be sent in either form; leaving it out keeps -1.
                            providerId = (int)Enum.Parse(typeof(MeterProvider), cardObject.meterProvider.ToString());
                        }
                    }
                }
                catch (Exception ex) { }

                // Any exception thrown by the buffer read also lands in the outer catch and resets
                // the shared reader.
                result = ReadCardBuffer(methodType, mName, mvName, providerId);
            }
            catch (Exception ex)
            {
                CardReaderInstance.Reset();
                FireActionOccured("Card Reader Instance reset");
                FireErrorOccured("Error while reading card");
                result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.CardHasBeenRemoved.ToString() });
            }

            return result;
        }

        /// <summary>
        /// Ignores all three arguments and returns a fixed failure response.
        /// </summary>
        public string WriteDLMSCard(Object obj,int methodType,int zeroSize)
        {

            FireErrorOccured($"WriteDLMSCard: Not implemented");
            string result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = "WriteDLMSCard: Not implemented" });

            return result;
        }

        public string ReadUniqueID()
        {
            string result = "";

            try
            {
                CardReaderInstance._readersSupportedList = _readersSupportedList;
                CardReader = CardReaderInstance.Instance;
                if (CardReader is null)
                {
                    FireErrorOccured($"Error while reading card: CardReader = null");
                    result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.CardHasBeenRemoved.ToString() });
                    return result;
                }
                CardReader.Connect();
                string uniqueID = CardReader.GetRFIDUniqueIDFrame();

                // For this reader type the unique ID is returned as read, tagged DLMS_HAC, with no
                // length check.
                if (CardReader.CardReaderType == CardReaderType.ACR1281U_C1)
                {
                    result = JsonConvert.SerializeObject(new { result = true, uniqueId = uniqueID, protocol = MeterProtocolsEnum.DLMS_HAC, code = Version.Minor, message = "" });
                }
                else
                {
                    // Other readers must yield exactly 20 characters; of those, only the first 16
                    // are returned as the buffer, dropping the last 4.
                    if (uniqueID.Length != 20)
                    {
                        result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor,message= CardManagementErrors.InvalidCard.ToString() });
                    }
                    else
                    {
                        result = JsonConvert.SerializeObject(new { result = true, protocol = MeterProtocolsEnum.Landis_Gyr, buffer = uniqueID.Substring(0, 16), code = Version.Minor, message = "" });
                    }
                }
                
                FireActionOccured("Disconnect Card Reader");
                CardReader.Disconnect();
                FireActionOccured("Card Reader Disconnected");
            }
            catch (Exception ex)
            {
                FireErrorOccured($"Error while reading Unique ID: {ex.Message}");
                FireActionOccured("Disconnect Card Reader");
                // Null-conditional, because the field is null if no reader was ever obtained.
                CardReader?.Disconnect();
                FireActionOccured("Card Reader Disconnected");
                CardReaderInstance.Reset();
                FireActionOccured("Card Reader Instance reset");
                result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor,message= CardManagementErrors.InvalidCard.ToString(), apduErrorCode= GetApduErrorCodeFromException(ex) });
            }

            return result;
        }

        /// <summary>
        /// Supplies the APDU status for ApduCommandException and an empty string otherwise, so the
        /// error response always has an apduErrorCode field.
        /// </summary>
        private string GetApduErrorCodeFromException(Exception ex)
        {
            if (ex is ApduCommandException)
                return (ex as ApduCommandException).ApduResponseStatus;

            return string.Empty;
        }

        public string ReadCardInfo()
        {
            string result = "";

            try
            {
                CardReaderInstance._readersSupportedList = _readersSupportedList;
                CardReader = CardReaderInstance.Instance;
                if (CardReader is null)
                {
                    FireErrorOccured($"Error while reading card: CardReader = null");
                    result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.CardHasBeenRemoved.ToString() });
                    return result;
                }
                CardReader.Connect();
                var uniqueID = CardReader.GetRFIDUniqueIDFrame();
                // Hex-encodes block 1 and takes 32 hex characters from offset 64, which are bytes
                // 32 to 47. ConvertHex changes the string in place before it becomes a
                // 16-character card serial. This read runs before the ID length check, so a
                // failure here throws even for an invalid card.
                var meterSerialHex = GeneralUtility.ToHexString(CardReader.Read(1, "")).Substring(64, 32);
                GeneralUtility.ConvertHex(ref meterSerialHex);
                var cardSerial = GeneralUtility.ConvertBytesToString(GeneralUtility.ToDigitsBytes(meterSerialHex), 0, 16);

                if (uniqueID.Length != 20)
                {
                    result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.InvalidCard.ToString() });
                }
                else
                {
                    // Newtonsoft writes each pair as an object with Key and Value, and each byte
                    // array as a base64 string.
                    List<KeyValuePair<string, byte[]>> value = new List<KeyValuePair<string, byte[]>>();

                    string _string = uniqueID;
                    var uniqueIDByte = GeneralUtility.ToDigitsBytes(_string);
                    FireActionOccured($"Unique ID: {_string}");
                    value.Add(new KeyValuePair<string, byte[]>("UniqueId", uniqueIDByte));

                    FireActionOccured($"Card Size: {CardReaderInstance.CardSize}");
                    var cardSize = Converter.GetBytes(CardReaderInstance.CardSize, false);
                    value.Add(new KeyValuePair<string, byte[]>("CardSize", cardSize));

                    string workflow = null;
                    var isNewCard = CardReader.IsNewCard(out workflow);
                    // Stored as a single byte, 1 for a new card and 0 otherwise.
                    value.Add(new KeyValuePair<string, byte[]>("IsNewCard", new byte[] { Convert.ToByte(isNewCard ? 1 : 0) }));
                    FireActionOccured($"New card: {isNewCard}");

                    FireActionOccured($"Card Interface: {CardReaderInstance.Instance.CardConnectionType}");
                    // The connection type is cast to one byte, so its value must fit in 0 to 255.
                    value.Add(new KeyValuePair<string, byte[]>("CardInterface", new byte[] { (byte)CardReaderInstance.Instance.CardConnectionType }));

                    result = JsonConvert.SerializeObject(new { result = true, protocol = MeterProtocolsEnum.Landis_Gyr, values = value, code = Version.Minor, message = "",cardSerial=cardSerial });
                }

                FireActionOccured("Disconnect Card Reader");
                // Set on every path that reaches here, including the invalid-ID branch, before
                // disconnecting.
                CardReader.IsOperationCompleted = true;
                CardReader.Disconnect();
                FireActionOccured("Card Reader Disconnected");
            }
            catch (Exception ex)
            {
                FireErrorOccured($"Error while reading Unique ID: {ex.Message}");
                FireActionOccured("Disconnect Card Reader");
                CardReader?.Disconnect();
                FireActionOccured("Card Reader Disconnected");
                CardReaderInstance.Reset();
                FireActionOccured("Card Reader Instance reset");
                // Reports InvalidCard for any exception, with the APDU status added when one is
                // available.
                result = JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.InvalidCard.ToString(), apduErrorCode = GetApduErrorCodeFromException(ex) });
            }

            return result;
        }
    }
}
