/*
 * Turns one JSON request string into one JSON reply by dispatching on its method code to a fresh
 * Card object. HandleMessage deserializes the text into MessageModel, pulls out the method, the
 * optional reader type and the COM port, and calls the matching Card operation; write-style
 * methods are first filtered by the buffer's meter protocol. Unknown methods, unknown protocols
 * and any thrown exception all produce a reply with success false, the card's minor version and a
 * message. An exception also resets the card reader. Action and error descriptions are written to
 * the console.
 */
using Newtonsoft.Json;
using Prirovio.CardManager.Utility.Models;
using System;

namespace Prirovio.CardManager.Utility
{
    public class MessageHandler
    {
        public MessageHandler() { }

        public static string HandleMessage(string message)
        {
            Card card = new Card();
            // Subscribing before any call lets the Card's own action and error reports reach the
            // console as well.
            card.OnActionOccured += CardManager_OnActionOccured;
            card.OnErrorOccured += CardManager_OnErrorOccured;
            string returnedMessage = "";
            try
            {
                CardManager_OnActionOccured("receiving message " + message);
                MessageModel request = JsonConvert.DeserializeObject<MessageModel>(message);
                // A missing method makes Value throw, and the catch below turns that into a
                // "message failed" reply; input that deserializes to null also ends there.
                int method = request.method.Value;
                // -1 marks a request that carries no reader type.
                int readerType = request.readertype.HasValue ? request.readertype.Value : -1;
                // An absent port becomes an empty string rather than null.
                string comPort = request.comPort != null ? request.comPort.ToString() : string.Empty;
                switch (method)
                {
                    case (int)Core.Enums.Card.MethodType.CardUniqueID:
                        returnedMessage = card.ReadUniqueID();
                        break;
                    case (int)Core.Enums.Card.MethodType.GetCardInfo:
                        returnedMessage = card.ReadCardInfo();

                        break;
                    case (int)Core.Enums.Card.MethodType.Read:
                    case (int)Core.Enums.Card.MethodType.EmbededAlgorithm:
                    case (int)Core.Enums.Card.MethodType.MeterEndRetrive:
                        // The three read-style methods share one ReadCard call and differ only in
                        // the method value passed to it.
                        returnedMessage = card.ReadCard((Core.Enums.Card.MethodType)method, "");
                        break;
                    case (int)Core.Enums.Card.MethodType.ReadMeterWithOptical:
                        returnedMessage = card.ReadMeterWithOptical(comPort);
                        break;
                    case (int)Core.Enums.Card.MethodType.GetComPorts:
                        returnedMessage = card.ListComPorts();
                        break;
                    case (int)Core.Enums.Card.MethodType.Activation:
                    case (int)Core.Enums.Card.MethodType.ChangeParameters:
                    case (int)Core.Enums.Card.MethodType.NewConsumer:
                    case (int)Core.Enums.Card.MethodType.Collection:
                    case (int)Core.Enums.Card.MethodType.Reallocation:
                    case (int)Core.Enums.Card.MethodType.Purchase:
                    case (int)Core.Enums.Card.MethodType.Payment:
                    case (int)Core.Enums.Card.MethodType.ResetTableCASH:
                    case (int)Core.Enums.Card.MethodType.CancelPerchase:
                    case (int)Core.Enums.Card.MethodType.ResetTable:
                    case (int)Core.Enums.Card.MethodType.CancelLastCollection:
                    case (int)Core.Enums.Card.MethodType.UpdateCARD101:
                    case (int)Core.Enums.Card.MethodType.PurchaseCarryover:
                    case (int)Core.Enums.Card.MethodType.BackupSystemData:
                    case (int)Core.Enums.Card.MethodType.Write:
                    case (int)Core.Enums.Card.MethodType.ClearEmergencyUnit:
                        // Write-style operations reach WriteCardBuffer only for the listed meter
                        // protocols; a request without cardBuffer throws here and is answered by
                        // the catch.
                        switch (request.cardBuffer.meterProtocol)
                        {
                            case (int)MeterProtocolType.X:
                            case (int)MeterProtocolType.XBackup:
                            case (int)MeterProtocolType._101Discount:
                            case (int)MeterProtocolType._102Discount:
                            case (int)MeterProtocolType._QNF:
                            case (int)MeterProtocolType._P3:
                            case (int)MeterProtocolType._3G:
                                returnedMessage = card.WriteCardBuffer(request, (Core.Enums.Card.MethodType)method, false);
                                break;
                            // The error reply has the same shape as the other replies: success,
                            // DataReadFromCard, version and message.
                            default:
                                CardManager_OnErrorOccured("Unknown Meter Protocol");
                                returnedMessage = JsonConvert.SerializeObject(new
                                {
                                    success = false,
                                    DataReadFromCard = "",
                                    version = card.Version.Minor,
                                    message = "Unknown Meter Protocol"
                                });
                                break;
                        }
                        break;
                    case (int)Core.Enums.Card.MethodType.Write1107:
                        returnedMessage = card.Write1107Optical(request, method, comPort);
                        break;
                    case (int)Core.Enums.Card.MethodType.Format:
                        returnedMessage = card.FormatCard(request, true, true);
                        break;
                    case (int)Core.Enums.Card.MethodType.ResetCardReader:
                        returnedMessage = card.ResetCardReader();
                        break;
                    case (int)Core.Enums.Card.MethodType.ReadRetrievalWaterOldMeter:
                        // The result object is serialized and then embedded as a JSON string
                        // inside DataReadFromCard, so a client must decode it twice.
                        returnedMessage = JsonConvert.SerializeObject(new
                        {
                            success = true,
                            DataReadFromCard = JsonConvert.SerializeObject(card.ReadRetrievalWaterOldMeter()),
                            version = card.Version.Minor
                        });
                        break;
                    case (int)Core.Enums.Card.MethodType.MakeMassCheckCard:
                        returnedMessage = JsonConvert.SerializeObject(new
                        {
                            success = true,
                            DataReadFromCard = JsonConvert.SerializeObject(card.MakeMassCheckCard()),
                            version = card.Version.Minor
                        });
                        break;
                    // Any method code not listed above, including one outside the enum, is logged
                    // and answered with success false.
                    default:
                        CardManager_OnErrorOccured("Unrecognized Operation");
                        returnedMessage = JsonConvert.SerializeObject(new
                        {
                            success = false,
                            DataReadFromCard = "",
                            version = card.Version.Minor,
                            message = "Unrecognized Operation"
                        });
                        break;

                }
                CardManager_OnActionOccured("sending message " + returnedMessage);
            }
            catch (Exception e)
            {
                // The reader is reset before the failure is logged and returned; if
                // ResetCardReader or Version itself throws here, that exception leaves
                // HandleMessage.
                card.ResetCardReader();
                CardManager_OnActionOccured("Card Reader Instance reset");
                CardManager_OnErrorOccured("message failed");
                CardManager_OnErrorOccured(e.Message);
                returnedMessage = JsonConvert.SerializeObject(new
                {
                    success = false,
                    DataReadFromCard = "",
                    version = card.Version.Minor,
                    message = "message failed: " + e.Message
                });
            }
            return returnedMessage;
        }

        /// <summary>
        /// Uses its own Card with no handlers subscribed.
        /// </summary>
        public static string IsPrirovioCard()
        {
            Card card = new Card();
            return card.IsPrirovioCard();
        }

        /// <summary>
        /// Errors and actions both go to standard output, so the console does not tell them apart.
        /// </summary>
        private static void CardManager_OnErrorOccured(string errorDescription)
        {
            Console.WriteLine(errorDescription);
        }

        private static void CardManager_OnActionOccured(string actionDescription)
        {
            Console.WriteLine(actionDescription);
        }

    }
}
