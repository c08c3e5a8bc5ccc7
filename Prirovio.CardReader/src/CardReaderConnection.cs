/*
 * Runs a WebSocket server that takes JSON requests, checks the card reader license on every
 * message, and hands each request to a new Card object from the card manager library. StartServer
 * wires up the socket handlers. Each licensed message goes through ExecuteWithFailureCheck, which
 * calls Execute, reads the JSON reply, and on failure resets the reader and runs the same request
 * once more. A serverLock flag captured by the message handler is shared by every connection.
 * Execute sets it and the handler clears it after replying; while it is set, other messages get an
 * "error before reply" answer. Replies are JSON with RESULT, DATA, VERSION and, on failure,
 * ERROR_DESC.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Reflection;
using Prirovio.CardReader.Logging;
using Prirovio.CardReader.Security;
using Fleck;
using log4net;

namespace Prirovio.CardReader
{
    internal class CardReaderConnection
    {
        /// <summary>
        /// Assigned in StartServer, so StartServer must run before any handler below logs through
        /// it.
        /// </summary>
        private Logging.ILogger _logger;
        /// <summary>
        /// Static, so it is shared by every instance of this class and replaced each time
        /// StartServer runs.
        /// </summary>
        private static ICardReaderLicenseService _cardReaderLicenseService;
        public string _readersSupportedList;

        public void StartServer()
        {
            _logger = new Log4netLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _cardReaderLicenseService = new CardReaderLicenseService();
            WebSocketServer server = new WebSocketServer("ws://0.0.0.0:7568");
            // Local, but captured by the handler closure, so one flag is shared across every
            // socket and message for the life of the server.
            bool serverLock = false;
            try
            {

                // The callback runs once per accepted connection and only attaches handlers; the
                // request work happens later in OnMessage.
                server.Start(new
                   Action<IWebSocketConnection>(socket =>
                   {
                       socket.OnOpen = () =>
                       {
                           this._logger.Info("On socket Open");
                       };
                       socket.OnClose = () =>
                       {
                           this._logger.Info("On socket close");
                       };
                       socket.OnMessage = message =>
                       {
                           // A new Card is built for every message, and its action and error
                           // events are routed to this class's logger.
                           Prirovio.CardManager.Utility.Card manager = new Prirovio.CardManager.Utility.Card();
                           manager.OnActionOccured += new Prirovio.CardManager.Utility.Card.ActionOccured(CardManager_OnActionOccured);
                           manager.OnErrorOccured += new Prirovio.CardManager.Utility.Card.ErrorOccured(CardManager_OnErrorOccured);
                           string message_to_send = "";
                           manager._readersSupportedList = "1111";
                           bool cardReaderlicenseExpire = _cardReaderLicenseService.ValidateDeviceDate();
                           bool cardReaderlicenseActive = _cardReaderLicenseService.IsCardReaderLogoLicenseValid();
                           // If either the date check or the license check returns false, the
                           // request is refused without touching the card.
                           if (!cardReaderlicenseExpire || !cardReaderlicenseActive)
                           {
                               _logger.Error("Invalid Card Reader Service License");
                               message_to_send = JsonConvert.SerializeObject(new { RESULT = false, DATA = "", VERSION = manager.Version.Minor, ERROR_DESC = "Invalid Card Reader Service License" });
                               _logger.Info("sending message " + message_to_send);
                               socket.Send(message_to_send);
                           }
                           else
                           {
                               // Copies the list from the static field of
                               // CardReaderLicenseService, so it reflects whatever that field
                               // holds at message time.
                               manager._readersSupportedList = CardReaderLicenseService._readersSupportedList;
                               try
                               {
                                   _logger.Info("serverLock: " + serverLock.ToString());
                                   // A set flag means a request is still in progress, or its flag
                                   // was never cleared, so this message is refused rather than
                                   // queued.
                                   if (!serverLock)
                                   {
                                       message_to_send = ExecuteWithFailureCheck(manager, message, ref serverLock);
                                       _logger.Info("sending message " + message_to_send);
                                       socket.Send(message_to_send);
                                       // Cleared only after Send returns; if execution or Send
                                       // throws, the catch below clears it instead.
                                       serverLock = false;
                                       _logger.Info("serverLock: " + serverLock.ToString());
                                   }
                                   else
                                   {
                                       _logger.Error("error before reply");
                                       message_to_send = JsonConvert.SerializeObject(new { RESULT = false, DATA = "", VERSION = manager.Version.Minor, ERROR_DESC = "error before reply" });
                                       _logger.Info("sending message " + message_to_send);
                                       socket.Send(message_to_send);
                                   }
                               }
                               catch (Exception ex)
                               {
                                   // Any exception clears the lock, resets the reader and returns
                                   // the exception text in ERROR_DESC, so one bad request does not
                                   // block later ones.
                                   serverLock = false;
                                   _logger.Info("serverLock: " + serverLock.ToString());
                                   manager.ResetCardReader();
                                   _logger.Info("Card Reader Instance reset");
                                   _logger.Error("message failed");
                                   _logger.Error(ex.Message);
                                   message_to_send = JsonConvert.SerializeObject(new { RESULT = false, DATA = "", VERSION = manager.Version.Minor, ERROR_DESC = "message failed: " + ex.Message });
                                   socket.Send(message_to_send);
                               }
                           }
                       };
                   }));

            }
            catch (Exception ex)
            {
                // Catches only failures from server.Start itself; exceptions inside message
                // handlers happen later and are handled in the catch above.
                serverLock = false;
                _logger.Info("serverLock: " + serverLock.ToString());
                _logger.Info("Card Reader Instance reset");
                _logger.Error("Server failed");
                _logger.Error(ex.Message);

            }
        }

        /// <summary>
        /// Returns the ZeroSize app setting as an integer, or 500 when the setting is missing or
        /// does not parse; for example "800" gives 800 and "abc" gives 500.
        /// </summary>
        private int GetZeroSize()
        {
            int zeroSize;
            return (int.TryParse(ConfigurationManager.AppSettings["ZeroSize"], out zeroSize) ? zeroSize : 500);
        }

        void CardManager_OnErrorOccured(string errorDescription)
        {
            _logger.Error(errorDescription);
        }

        void CardManager_OnActionOccured(string actionDescription)
        {
            _logger.Info(actionDescription);
        }

        /// <summary>
        /// Sets the shared lock, parses the request and dispatches on its method number to one Card
        /// operation, returning that operation's JSON reply unchanged unless noted.
        /// </summary>
        private string Execute(Prirovio.CardManager.Utility.Card cardManager, string message, ref bool serverLock)
        {
            string message_to_send = "";
            // Set before parsing, so a parse failure still leaves the lock set until a caller's
            // catch clears it.
            serverLock = true;
            _logger.Info("serverLock: " + serverLock.ToString());
            _logger.Info("receiving message " + message);
            dynamic job = JsonConvert.DeserializeObject(message);
            int method = job.method;
            // comPort is optional; when absent it becomes an empty string and is passed on only to
            // the optical methods.
            string comPortInput = job.comPort == null ? string.Empty : job.comPort.ToString();
            switch (method)
            {
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadUniqueId:
                    message_to_send = cardManager.ReadUniqueID();
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.GetCardInfo:
                    message_to_send = cardManager.ReadCardInfo();
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadCard:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadCardMass:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadWaterNonLinear:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadWaterLinear:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadWaterLinearNew:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadWaterLinearTa3wey:

                    // All read variants share ReadCard and receive the raw request text rather
                    // than the parsed object.
                    message_to_send = cardManager.ReadCard((Prirovio.CardManager.Core.Enums.Card.MethodType)method, message);
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ReadPrepaidMeterOptical:
                    message_to_send = cardManager.ReadMeterWithOptical(comPortInput);
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ListComPorts:
                    message_to_send = cardManager.ListComPorts();
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.Reset:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WriteCard:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WriteCardMass:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WaterLinear:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WaterNonLinear:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WaterLinearNew:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WaterLinearTa3wey:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.SingleItem:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.SingleItemMass:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.SingleItemTa3wey:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.Write1107:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.Write1107_1:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.Write1107_2:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ChangeTariff:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.workOrderIncome:
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.workOrderOutcome:
                    {
                        // Every write-style method needs cardBuffer.meterProtocol in the request.
                        int meterProtocol = job.cardBuffer.meterProtocol;
                        // Protocols 1 and 3 to 7 go to WriteCardBuffer; any other value, such as
                        // 2, gets an error reply without touching the card.
                        switch (meterProtocol)
                        {
                            case 1:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                message_to_send = cardManager.WriteCardBuffer(job, (Prirovio.CardManager.Core.Enums.Card.MethodType)method);
                                break;
                            default:
                                _logger.Error("Unknown Meter Protocol");
                                message_to_send = JsonConvert.SerializeObject(new { RESULT = false, DATA = "", VERSION = cardManager.Version.Minor, ERROR_DESC = "Unknown Meter Protocol" });
                                break;
                        }
                    }
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.WriteCardOptical:

                    message_to_send = cardManager.Write1107Optical(job, method, comPortInput);
                    break;

                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.FormatCard:

                    message_to_send = cardManager.FormatCard(job);
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ResetCardReader:
                    message_to_send = cardManager.ResetCardReader();
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.GetRetrievalWaterOldMeter:
                    // The result is serialized twice, so DATA holds a JSON string nested inside
                    // the JSON reply.
                    message_to_send = JsonConvert.SerializeObject(new { RESULT = true, DATA = JsonConvert.SerializeObject(cardManager.ReadRetrievalWaterOldMeter()), VERSION = cardManager.Version.Minor });
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.MakeMassCheckCard:
                    message_to_send = JsonConvert.SerializeObject(new { RESULT = true, DATA = JsonConvert.SerializeObject(cardManager.MakeMassCheckCard()), VERSION = cardManager.Version.Minor });
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.ClearCard:
                    // ClearCard's return value is placed in DATA as is, with no extra
                    // serialization.
                    message_to_send = JsonConvert.SerializeObject(new { RESULT = true, DATA = cardManager.ClearCard(), VERSION = cardManager.Version.Minor });
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.GetMachineSignature:
                    message_to_send = cardManager.GetMachineSignature(message);
                    break;
                case (int)Prirovio.CardManager.Core.Enums.Card.MethodType.GetSignatureHash:
                    message_to_send = cardManager.GetSignatureHash(message);
                    break;
                default:
                    _logger.Error("Unrecognized Operation");
                    // Any method number not matched above ends here with RESULT false.
                    message_to_send = JsonConvert.SerializeObject(new { RESULT = false, DATA = "", VERSION = cardManager.Version.Minor, ERROR_DESC = "Unrecognized Operation" });
                    break;
            }
            _logger.Info("sending message " + message_to_send);
            return message_to_send;
        }

        /// <summary>
        /// Runs the request, decides whether it failed, and on failure resets the reader and runs
        /// it exactly once more, returning the second reply whatever its outcome.
        /// </summary>
        private string ExecuteWithFailureCheck(Prirovio.CardManager.Utility.Card cardManager, string message, ref bool serverLock)
        {
            _logger.Info("Execute operation");
            var response = Execute(cardManager, message, ref serverLock);
            // The reply is parsed again here only to read its outcome fields.
            dynamic jsonResponse = JsonConvert.DeserializeObject(response);
            // Card replies give their outcome as result, success or isSucceed and the card's bytes
            // under values; the service's own replies use RESULT and DATA.
            bool succeeded = (bool?)(jsonResponse.RESULT ?? jsonResponse.result ?? jsonResponse.success ?? jsonResponse.isSucceed) == true;
            bool internalFailureInCardPart = false;
            try
            {
                // The buffer check is made only on successful replies that carry DATA or values.
                if (succeeded && (jsonResponse.DATA ?? jsonResponse.values) != null)
                {
                    var data = jsonResponse.DATA ?? jsonResponse.values;
                    string jsonData = JsonConvert.SerializeObject(data);
                    // Expects the data as a list of key/value pairs whose values are byte arrays;
                    // any other shape throws and is caught below.
                    var listData = JsonConvert.DeserializeObject<List<KeyValuePair<string, byte[]>>>(jsonData);
                    // Takes the first key containing CardBuffer or cardBuffer; a null value there
                    // marks a card-side failure. If no key matches, First throws and the check is
                    // skipped.
                    internalFailureInCardPart = listData.First(x => x.Key.Contains("CardBuffer") == true || x.Key.Contains("cardBuffer") == true).Value == null;
                }
            }
            catch (Exception)
            {
                // A parsing failure only clears the lock; internalFailureInCardPart stays false,
                // so it does not by itself trigger the retry.
                serverLock = false;
            }
            // Example: a reply of {"RESULT":false} gives succeeded false, so the reader is reset
            // and Execute runs again; a reply with result true and a non-null cardBuffer is
            // returned as is.
            if (!succeeded || internalFailureInCardPart)
            {
                serverLock = false;
                _logger.Info("ResetCardReader before ReExecute");
                cardManager.ResetCardReader();
                _logger.Info("ReExecute operation in Failure case");
                // Execute sets the lock again; the message handler clears it after sending the
                // reply.
                response = Execute(cardManager, message, ref serverLock);
            }
            return response;
        }
    }
}
