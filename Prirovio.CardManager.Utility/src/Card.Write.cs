/*
 * Writes a card buffer, given as a dynamic request, to the card reader that the shared
 * CardReaderInstance reports, and returns the outcome as a JSON string with success, data, version
 * and error fields. It first identifies the reader and checks the reader's messages. It then
 * checks that a cardBuffer is present and, for most reader types, that the requested card size and
 * connection type match the inserted card. Next it either delegates to FormatCard, calls
 * WriteGhanaCard through a CircleReader for Veldevex readers, makes a series of writes on a
 * DCR_100F, or writes each emg1107BufferList entry through the generic reader. Progress goes out
 * through FireActionOccured and FireErrorOccured; an exception disconnects and resets the reader
 * instance and returns a failure with an APDU error code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prirovio.CardManager.Core;
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.CardReaders.Receiver;
using System.Linq;
using Prirovio.Veldevex.VeldevexReaders;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {               

        #region Write Card 

        /// <summary>
        /// obj is dynamic, so meterProvider, cardBuffer and its fields are bound at run time; a
        /// binding or conversion failure on them is thrown inside the try and ends in the outer
        /// catch's failure result. checkIfCardChanged is also passed on to FormatCard.
        /// </summary>
        public string WriteCardBuffer(dynamic obj, MethodType methodType, bool checkIfCardChanged = true)
        {
            // Each early exit below replaces this with a serialized failure object before
            // returning.
            string result = "";
            try
            {
                // r stays -1 when no meterProvider is given. It then matches no provider, so the
                // reader is connected below, and the Veldevex test "r != Default" counts as true.
                int r =  -1;
                // Enum.Parse accepts the enum name or its numeric text; an unknown value throws
                // ArgumentException, which the outer catch turns into a failure result.
                if (obj.meterProvider != null)
                   r = (int)Enum.Parse(typeof(MeterProvider), obj.meterProvider.ToString());

                    FireActionOccured("Identify CardReader");
                // The supported reader list is assigned before Instance is read, so the instance
                // lookup sees this Card's list.
                CardReaderInstance._readersSupportedList = _readersSupportedList;
                CardReader = CardReaderInstance.Instance;
                if (CardReader == null)
                {
                    FireErrorOccured("Error while reading card: CardReader = null");
                    result = JsonConvert.SerializeObject(new { success = false, data = "", version = Version.Minor, error = CardManagementErrors.ErrorWhileReadingCard.ToString() });
                    return result;
                }


                // DCR_100F readers skip CheckCardReaderMessages; for other readers a false return
                // ends the call with whatever result that method stored through the ref argument.
                if (CardReader.CardReaderType != CardReaderType.DCR_100F)
                {
                    if (!CheckCardReaderMessages(ref result))
                    {
                        return result;
                    }
                }


                    if (obj.cardBuffer == null)
                {
                    FireErrorOccured("Error while reading card: obj.cardBuffer = null");
                    result = JsonConvert.SerializeObject(new { success = false, data = "", version = Version.Minor, error = CardManagementErrors.ErrorWhileReadingCard.ToString() });
                    return result;
                }

                // The card-changed check is skipped for DCR_100F and Veldevex readers, and
                // whenever the caller passes checkIfCardChanged = false.
                if ((CardReader.CardReaderType != CardReaderType.DCR_100F
                     && CardReader.CardReaderType != CardReaderType.VELDEVEX_SCR3311
                     && CardReader.CardReaderType != CardReaderType.VELDEVEX_CLOUD4500F) && checkIfCardChanged)
                {

                    // A mismatch is only rejected while the requested cardSize is below 32768; for
                    // example, a request of 4096 against an inserted size of 8192 is rejected,
                    // while a request of 32768 or more passes without comparison.
                    if (((obj.cardBuffer.cardSize != CardReaderInstance.CardSize) || (obj.cardBuffer.cardConnectionType != (int)CardReader.CardConnectionType)) && obj.cardBuffer.cardSize < 32768)
                    {
                            // These casts only serve the messages below, so the caller sees the
                            // required and the found type by enum name.
                            CardSize cardSize = (CardSize)obj.cardBuffer.cardSize;
                            CardConnectionType cardConnectionType = (CardConnectionType)obj.cardBuffer.cardConnectionType;

                        FireErrorOccured("Error while reading card: Card type changed");

                            FireErrorOccured($"Required {cardConnectionType} {cardSize} - Found {CardReader.CardConnectionType} {(CardSize)CardReaderInstance.CardSize}");

                        // The error text appends the required type, such as "ErrorWhileReadingCard
                        // - use CONTACT" followed by the size name.
                        result = JsonConvert.SerializeObject(new { success = false, data = "", version = Version.Minor, error = CardManagementErrors.ErrorWhileReadingCard.ToString() + $" - use {cardConnectionType} {cardSize}" });
                        return result;
                    }
                }

                // Ogg_Card_Writing on any reader other than DCR_100F is handed to FormatCard
                // before any connect, and its return value is passed back directly, bypassing the
                // disconnect steps at the end.
                if (CardReader.CardReaderType != CardReaderType.DCR_100F && methodType == MethodType.Ogg_Card_Writing)
                {
                    return this.FormatCard(obj, checkIfCardChanged, false);
                }

                // The Cc and Dcr meter providers skip this Connect call; every other value,
                // including -1, connects here.
                if (r != (int)MeterProvider.CcMeterProvider && r != (int)MeterProvider.DcrMeterProvider)
                {

                    FireActionOccured("Connecting to CardReader");
                    CardReader.Connect();
                    FireActionOccured("CardReader Connected");
                    FireActionOccured("Method Type: " + methodType.ToString());
                }
                // Stays false unless one of the branches below sets it, so a path that writes
                // nothing reports failure.
                bool cardWritingSucceeded = false;

                // The Veldevex path runs for non-memory cards, or for memory cards whose provider
                // is not the default. A memory card with the default provider falls through to the
                // generic path at the end.
                if ((CardReader.CardReaderType == CardReaderType.VELDEVEX_SCR3311 || CardReader.CardReaderType == CardReaderType.VELDEVEX_CLOUD4500F) && (CardReader.CardConnectionType != CardConnectionType.MEMORY || r != (int)MeterProvider.DefaultMeterProvider))
                {
                    string masterKey = "";
                    string validationKey = "";
                    VeldevexReaders.ReaderEngine engine = new VeldevexReaders.ReaderEngine();
                    // Index 1 is used for contact and memory connections; contactless on either
                    // Veldevex model switches to index 0.
                    int readerIndex = 1;
                    if (CardReader.CardConnectionType == CardConnectionType.CONTACTLESS)
                    {
                        if (CardReader.CardReaderType == CardReaderType.VELDEVEX_SCR3311)
                        {
                            readerIndex = 0;
                        }
                        else if (CardReader.CardReaderType == CardReaderType.VELDEVEX_CLOUD4500F)
                        {
                            readerIndex = 0;
                        }
                    }

                    Prirovio.Veldevex.VeldevexReaders.UnifiedCardDeclarations.ExecuteCommandDelegate executeCommandDelegate;
                    // The CircleReader shares the ReaderList of the underlying BaseCardsReader; if
                    // CardReader is not a BaseCardsReader the cast throws and the outer catch
                    // handles it.
                    CircleReader circleBaseReader = new CircleReader(readerIndex);

                    if (CardReader.CardConnectionType == CardConnectionType.CONTACTLESS && CardReader.CardReaderType == CardReaderType.VELDEVEX_CLOUD4500F)
                    {
                        circleBaseReader.ReaderList = ((BaseCardsReader)CardReader).baseReader.ReaderList;
                        executeCommandDelegate = circleBaseReader.ExecuteCommand;
                    }
                    else
                    {
                        circleBaseReader.ReaderList = ((BaseCardsReader)CardReader).baseReader.ReaderList;
                        executeCommandDelegate = circleBaseReader.ExecuteCommand;
                    }


                    Prirovio.Veldevex.VeldevexReaders.UnifiedCardDeclarations.DetectDelegate myDelegateDection = engine.Detect;


                    var buffersIndexList = new List<string>();
                    FireActionOccured("Check buffer list");
                    int i = 0;

                    // Convert the dict to a JSON string:
                    string s_1107Buffer_List = JsonConvert.SerializeObject(obj.cardBuffer.emg1107BufferList);

                    // Convert the JSON string to a typed object:
                    Dictionary<string, string> dict_Read_From_Card = JsonConvert.DeserializeObject<Dictionary<string, string>>(s_1107Buffer_List);

                    // The JSON round trip turns the dynamic emg1107BufferList into a
                    // Dictionary<string, string>; entries with null or empty values are skipped,
                    // so {"b1":"AAE=","b2":""} yields one buffer.
                    foreach (var p in dict_Read_From_Card)
                    {
                        FireActionOccured("Check:" + p.Key);

                        if (!string.IsNullOrEmpty(p.Value))
                        {
                            buffersIndexList.Add(p.Value);
                        }


                        i++;
                    }

                    string[] buffersIndexArray = buffersIndexList.ToArray();
                    string cardKey = obj.cardBuffer.cardKey;
                    FireActionOccured("Card Key: " + (string.IsNullOrEmpty(cardKey) ? "not set" : "set"));
                    FireActionOccured("Writing on Card");
                    // Only contactless cards use keys here, expected as "master|validation"; a key
                    // without '|' makes index 1 throw IndexOutOfRangeException, and for contact or
                    // memory cards both keys stay empty.
                    if (CardReader.CardConnectionType == CardConnectionType.CONTACTLESS)
                    {
                        string[] masterValKey = cardKey.Split('|');
                        masterKey = masterValKey[0];
                        validationKey = masterValKey[1];
                    }

                    int numOfBuffers = buffersIndexArray.Length;
                    // WriteGhanaCard receives the non-empty buffers in dictionary order, their
                    // count, both keys, the parsed provider and the CircleReader, and its boolean
                    // becomes the write outcome.
                    bool WritingCardSucceeded = WriteGhanaCard(buffersIndexArray.ToList(), numOfBuffers, masterKey, validationKey, r, circleBaseReader);
                    if (WritingCardSucceeded)
                        cardWritingSucceeded = true;
                    else cardWritingSucceeded = false;
                }
                else if (CardReader.CardReaderType == CardReaderType.DCR_100F)
                {
                        FireActionOccured("Before write buffer DCRF" + obj.cardBuffer.cardType + "::" + obj.cardBuffer.signature);
                        try
                        {
                            CardReaderInstance._readersSupportedList = _readersSupportedList;
                            // The instance is read again after resetting the supported list, in
                            // the same order used at the start of the method.
                            CardReader = CardReaderInstance.Instance;

                            // Optional buffer4, buffer2 and buffer3 are written in that order
                            // before the main buffer; each assignment overwrites the flag, so only
                            // the main buffer's write below decides the outcome.
                            if (obj.cardBuffer.buffer4 != null)
                            {
                                cardWritingSucceeded = CardReader.Write(System.Convert.FromBase64String(System.Convert.ToString(obj.cardBuffer.buffer4)), "CardID", (byte[])null, System.Convert.ToString(obj.cardBuffer.meterType));
                            }

                            if (obj.cardBuffer.buffer2 != null)
                            {
                                cardWritingSucceeded = CardReader.Write(System.Convert.FromBase64String(System.Convert.ToString(obj.cardBuffer.buffer2)), "CardID", (byte[])null, System.Convert.ToString(obj.cardBuffer.meterType));
                            }

                            if (obj.cardBuffer.buffer3 != null)
                            {
                                cardWritingSucceeded = CardReader.Write(System.Convert.FromBase64String(System.Convert.ToString(obj.cardBuffer.buffer3)), "InitializeObject", (byte[])null, System.Convert.ToString(obj.cardBuffer.meterType));
                            }

                            // Each value is Base64-decoded first; malformed Base64 throws
                            // FormatException, which the catch below handles.
                            cardWritingSucceeded = CardReader.Write(System.Convert.FromBase64String(System.Convert.ToString(obj.cardBuffer.buffer)),
                                System.Convert.ToString(obj.cardBuffer.cardType),
                                System.Convert.FromBase64String(System.Convert.ToString(obj.cardBuffer.signature)),
                                System.Convert.ToString(obj.cardBuffer.meterType));

                            if (cardWritingSucceeded)
                            {
                                try
                                {
                                    // The vendor identifier is only written after a successful
                                    // main write; a parse or write failure here is logged and
                                    // leaves the success flag unchanged.
                                    WriteVendorIdentifier(short.Parse(System.Convert.ToString(obj.cardBuffer.meterType)), System.Convert.ToString(obj.cardBuffer.shapeType), ushort.Parse(System.Convert.ToString(obj.cardBuffer.companyCode)));
                                    FireActionOccured("Write Vendor Identifier DCRF:" + System.Convert.ToString(obj.cardBuffer.meterType));
                                }
                                catch (Exception ex1)
                                {
                                    FireActionOccured("Write Vendor Identifier DCRF:" + ex1.Message);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions in the DCR writes are logged and not rethrown. Execution
                            // continues to disconnect, with the write reported as failed.
                            FireActionOccured("Exception write buffer DCRF:" + e.Message);
                            cardWritingSucceeded = false;
                        }
                }
                else
                {
                    string buffers = JsonConvert.SerializeObject(obj.cardBuffer.emg1107BufferList);
                    // Generic path, used for other reader types and for Veldevex memory cards with
                    // the default provider.
                    Dictionary<string, string> bDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(buffers);

                    // Every dictionary entry is written in enumeration order, and any failed
                    // write marks the whole operation as failed.
                    bool anyWriteFailed = false;
                    foreach (var p in bDict)
                    {

                        byte[] bufferArr = Convert.FromBase64String(p.Value);

                        // For contact and contactless cards the key is set again before every
                        // write; memory cards are written without a key.
                        if (CardReader.CardConnectionType == CardConnectionType.CONTACT || CardReader.CardConnectionType == CardConnectionType.CONTACTLESS)
                        {
                            string cardKey = obj.cardBuffer.cardKey;
                            FireActionOccured("Card Key: " + (string.IsNullOrEmpty(cardKey) ? "not set" : "set"));
                            CardReader.SetCardKey(cardKey);
                        }

                        FireActionOccured("Writing on Card");
                        // The failure flag is sticky: writes returning true, false, true leave
                        // anyWriteFailed true and the result false, and an empty dictionary leaves
                        // the result false.
                        anyWriteFailed |= !CardReader.Write(bufferArr);
                        cardWritingSucceeded = !anyWriteFailed;

                        // The reader's APDU log is printed to the console after each write.
                        Console.WriteLine(CardReader.GetApduLog());
                    }
                }

                CardReader.Disconnect();

                // The result is built from the flag after the first Disconnect, so a Disconnect
                // exception ends in the catch instead.
                if (cardWritingSucceeded)
                {

                    result = JsonConvert.SerializeObject(new { success = true, data = "", version = Version.Minor, error = "" });
                }
                else
                {
                    result = JsonConvert.SerializeObject(new { success = false, data = "", version = Version.Minor, error = "error while writing on card" });
                }

                FireActionOccured("Disconnect Card Reader");
                // The operation is marked complete before the final Disconnect.
                CardReader.IsOperationCompleted = true;

                CardReader.Disconnect();

                FireActionOccured("Card Reader Disconnected");
            }
            catch (Exception e)
            {
                FireErrorOccured("Error while writing card: " + e.Message);
                FireActionOccured("Disconnect Card Reader");
                // CardReader can still be null here if the exception came before or during the
                // instance lookup, hence the null-conditional call.
                CardReader?.Disconnect();
                FireActionOccured("Card Reader Disconnected");
                // Resetting the instance makes the next call look up the reader again rather than
                // reuse one left in an unknown state.
                CardReaderInstance.Reset();
                FireActionOccured("Card Reader Instance reset");
                // Unlike the other failures, this one adds a code field taken from the exception
                // by GetApduErrorCodeFromException.
                result = JsonConvert.SerializeObject(new
                {
                    success = false,
                    data = "",
                    version = Version.Minor,
                    error = "Error while writing on card",
                    code = GetApduErrorCodeFromException(e)
                });
            }
            return result;
        }
        #endregion

    }
}
