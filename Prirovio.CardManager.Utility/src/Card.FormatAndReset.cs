/*
 * Card operations return JSON strings: listing serial ports, formatting a smart card through the
 * shared card reader, and resetting that reader. FormatCard gets or reuses the reader from
 * CardReaderInstance and checks the request's cardBuffer against the detected card. It then
 * connects, sets a key if one is given, formats and disconnects. Progress and errors are reported
 * through FireActionOccured and FireErrorOccured. The exception path of FormatCard and
 * ResetCardReader both disconnect and then call CardReaderInstance.Reset. ListComPorts reports the
 * full Version, while the other methods report only Version.Minor.
 */
using Newtonsoft.Json;
using System;
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Core.Enums.Card;
using System.Dynamic;
using System.IO.Ports;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        public string ListComPorts()
        {
            try
            {

                // When the machine has no serial ports, GetPortNames returns an empty array, so
                // the response still has success true with an empty comPorts list.
                string[] ports = SerialPort.GetPortNames();

                return JsonConvert.SerializeObject(new
                {
                    success = true,
                    progressType = MeterProtocolsEnum.List_Com_Ports,
                    comPorts = ports,
                    utilityVersion = Version,
                    error = ""
                }); ;

            }
            catch (Exception ex)
            {
                FireErrorOccured("Error while listing Communication Ports: " + ex.Message);
                // The data field holds whatever GetApduErrorCodeFromException derives from the
                // caught exception, alongside the generic General_Error code.
                return JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version, error = CardManagementErrors.General_Error.ToString(), data = GetApduErrorCodeFromException(ex) });
            }
        }
        public string FormatCard(dynamic obj, bool checkIfCardChanged = true, bool reCreateCardInstance = true)
        {
            var response = "";
            try
            {
                FireActionOccured("Identify CardReader");
                // When true, CardReader is always replaced with CardReaderInstance.Instance after
                // the supported-reader list is passed in. When false, an existing CardReader is
                // reused and the instance is fetched only if none is held yet.
                if (reCreateCardInstance)
                {
                    CardReaderInstance._readersSupportedList = _readersSupportedList;
                    CardReader = CardReaderInstance.Instance;
                }
                else
                {
                    if (CardReader == null)
                    {
                        CardReaderInstance._readersSupportedList = _readersSupportedList;
                        CardReader = CardReaderInstance.Instance;
                    }
                }
                if (CardReader == null)
                {
                    FireErrorOccured("Error while reading card: CardReader = null");
                    response = JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = CardManagementErrors.Init_Card_Failed.ToString() });
                    return response;
                }
                else if (!CheckCardReaderMessages(ref response))
                    return response;

                if (obj.cardBuffer == null)
                {
                    FireErrorOccured("Error while reading card: obj.cardBuffer = null");
                    response = JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = CardManagementErrors.Init_Card_Failed.ToString() });
                    return response;
                }
                else if (checkIfCardChanged && (obj.cardBuffer.cardSize != CardReaderInstance.CardSize || obj.cardBuffer.cardConnectionType != (Int32)CardReader.CardConnectionType))
                {
                    var size = (CardSize)obj.cardBuffer.cardSize;
                    var type = (CardConnectionType)obj.cardBuffer.cardConnectionType;

                    FireErrorOccured("Error while reading card: Card type changed");
                    FireErrorOccured($"Required {type} {size} - Found {CardReader.CardConnectionType} {(CardSize)CardReaderInstance.CardSize}");

                    response = JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = CardManagementErrors.Init_Card_Failed.ToString() + $" - Use {type} {size}" });
                    return response;
                }
                FireActionOccured("Connecting to CardReader");
                CardReader.Connect();
                FireActionOccured("CardReader Connected");
                FireActionOccured("Method Type: " + MethodType.Format_Card.ToString());
                string key = obj.cardBuffer.cardKey;
                // With a null or empty cardKey, SetCardKey is not called before formatting.
                if (!string.IsNullOrEmpty(key))
                {
                    FireActionOccured("Card Key: provided");
                    CardReader.SetCardKey(key);
                }
                FireActionOccured("Format Card in progress");
                // The reader receives 1 when the detected CardSize is exactly 1024 and 2 for any
                // other size, so a 4096 card passes 2.
                var formatSuccess = CardReader.FormatCard((CardReaderInstance.CardSize == 1024 ? 1 : 2));

                // A false result from FormatCard is reported as an error but still disconnects
                // normally below; unlike an exception, it does not reset CardReaderInstance.
                if (formatSuccess)
                {
                    response = JsonConvert.SerializeObject(new { success = true, messageBoard = "", utilityVersion = Version.Minor, error = "" });
                }
                else
                {
                    response = JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = "error while writing on card" });
                }

                FireActionOccured("Disconnect Card Reader");
                CardReader.IsOperationCompleted = true;
                CardReader.Disconnect();
                FireActionOccured("Card Reader Disconnected");
            }
            catch (Exception ex)
            {
                // Any failure, including during Connect or while reading the dynamic obj,
                // disconnects and then resets the shared instance so the next call starts from a
                // fresh reader. CardReader is null-checked here, as in ResetCardReader.
                FireErrorOccured("Error while writing card: " + ex.Message);
                FireActionOccured("Disconnect Card Reader");
                // Disconnect is wrapped separately so that a failure there cannot stop the Reset
                // and the error response that follow.
                try
                {
                    CardReader?.Disconnect();
                }
                catch (Exception)
                {
                    FireActionOccured("Failed to disconnect reader");
                }
                FireActionOccured("Card Reader Disconnected");

                CardReaderInstance.Reset();
                FireActionOccured("Card Reader Instance reset");
                response = JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = "Error while writing on card", data = GetApduErrorCodeFromException(ex) });
            }

            return response;
        }

        /// <summary>
        /// Disconnects the current reader if one is held and then resets CardReaderInstance. If
        /// Disconnect throws, the catch block still calls Reset and reports Failed_to_disconnect,
        /// so a later FormatCard obtains a new instance either way.
        /// </summary>
        public string ResetCardReader()
        {
            try
            {
                FireActionOccured("ResetCardReader start");
                if (CardReader != null)
                {
                    FireActionOccured("Disconnect Card Reader");
                    CardReader.Disconnect();
                }
                FireActionOccured("Card Reader Instance reset");
                CardReaderInstance.Reset();

                return JsonConvert.SerializeObject(new { success = true, messageBoard = "", utilityVersion = Version.Minor, error = "" });
            }
            catch (Exception ex)
            {
                FireActionOccured("Failed to disconnect reader");
                FireActionOccured("Card Reader Instance reset");
                CardReaderInstance.Reset();
                return JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version.Minor, error = CardManagementErrors.Failed_to_disconnect.ToString(), data = GetApduErrorCodeFromException(ex) });
            }
        }

    }
}
