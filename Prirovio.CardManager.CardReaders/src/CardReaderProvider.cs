/*
 * Builds the reader object for the card that is currently presented. GetCardReaderInstance
 * delegates to DetectCardReaderType. That method pushes the configured reader list into the static
 * SCard state and asks SCard for the ATR record. It stores the card size from that record, then
 * picks an ICardReader implementation from the connection type, card size and reader name. Every
 * reader it returns has the ATR string copied into CardATR first. A missing ATR, an unmatched
 * combination or any exception yields null.
 */
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.CardReaders.Receiver;
using Prirovio.CardManager.CardReaders.Receiver.OmniKeySmartReader;
using Prirovio.CardManager.CardReaders.Receiver.SmartReaders;
using System;

namespace Prirovio.CardManager.CardReaders
{
    public class CardReaderProvider: ICardReaderProvider
    {
        /// <summary>
        /// Assigned to the static SCard._readersSupportedList before each ATR lookup, so a new
        /// value takes effect on the next detection.
        /// </summary>
        public string _readersSupportedList { get; set; }
        public CardReaderProvider()
        {
        }
        /// <summary>
        /// Updated only by a detection that finds an ATR; a call that finds none keeps the earlier
        /// value, which starts at MifareDesFire2K.
        /// </summary>
        public CardSize CardSize { get; private set; } = CardSize.MifareDesFire2K;
        private ICardReader DetectCardReaderType()
        {
                try
                {
                    ICardReader ReaderObject = null;
                    SCard._readersSupportedList = _readersSupportedList;
                    DataATR atr = SCard.GetATR();
                    if (atr == null || String.IsNullOrEmpty(atr.ATR))
                    {
                        return null;
                    }
                    CardSize = atr.CardSize;
                    // Only Contactless and MemoryCard are handled; any other connection type,
                    // including Unknown, returns null.
                    switch (atr.ConnectionType)
                    {
                        case CardConnectionType.Contactless:

                            // Classic cards get BaseCardsReader by reader index, and its
                            // constructor connects at once when that index is zero or more.
                            if (CardSize == CardSize.MifareClassic4K || CardSize == CardSize.MifareClassic1K)
                            {
                                ReaderObject = new BaseCardsReader(atr.ReaderIndex, atr.ConnectionType == CardConnectionType.Contactless);
                                ReaderObject.CardATR = atr.ATR;
                                return ReaderObject;
                            }
                            if (CardSize == CardSize.MifareDesFire2K)
                            {
                                // The name match is exact and case-sensitive; any other reader
                                // falls through to DualInterfaceCardReader, which is built from
                                // the reader name and connection type rather than the index.
                                if (atr.ReaderName == ("DCRF contactless reader"))
                                {
                                    ReaderObject = new DCRFReader(atr.ReaderIndex, atr.ConnectionType == CardConnectionType.Contactless);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }

                                ReaderObject = new DualInterfaceCardReader(atr.ReaderName, atr.ConnectionType);
                                ReaderObject.CardATR = atr.ATR;
                                return ReaderObject;

                            }
                            // ISO15693 cards get a reader only on the exactly named reader; on any
                            // other reader, detection returns null.
                            if (CardSize == CardSize.ISO15693)
                            {
                                if (atr.ReaderName == ("DCRF contactless reader"))
                                {
                                    ReaderObject = new DCRFReader(atr.ReaderIndex, atr.ConnectionType == CardConnectionType.Contactless);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }
                                return null;
                            }

                            return null;
                        case CardConnectionType.MemoryCard:
                            // For MifareClassic1K and both SIM sizes, the reader name picks the
                            // class. The checks run in order, so a name containing several match
                            // strings takes the first matching branch.
                            if (CardSize == CardSize.MifareClassic1K || CardSize == CardSize.SIMMicroSIM || CardSize == CardSize.SIMStandardSize)
                            {
                                if (atr.ReaderName.Contains("OMNIKEY"))
                                {
                                    ReaderObject = new OmniKeySmartReader(atr.ReaderName, atr.ReaderType);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }
                                else if (atr.ReaderName.Contains("Circle CIR315 Dual"))
                                {
                                    atr.ConnectionType = CardConnectionType.Contact;
                                    ReaderObject = new CircleSmartReader(atr.ReaderIndex, CardReaderType.Circle_CIR315Dual);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }
                                else if (atr.ReaderName.Contains("Circle CIR125"))
                                {
                                    atr.ConnectionType = CardConnectionType.Contact;
                                    ReaderObject = new CircleSmartReader(atr.ReaderIndex, CardReaderType.Circle_CIR125);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }

                                else
                                {
                                    // Fallback for any other reader name, built from the index and
                                    // the reader type reported in the ATR record.
                                    ReaderObject = new VeldevexSmartReader(atr.ReaderIndex, atr.ReaderType);
                                    ReaderObject.CardATR = atr.ATR;
                                    return ReaderObject;
                                }
                            }
                            else if (CardSize == CardSize.MifareDesFire2K)
                            {
                                ReaderObject = new DualInterfaceCardReader(atr.ReaderName, atr.ConnectionType);
                                ReaderObject.CardATR = atr.ATR;
                                return ReaderObject;
                            }
                            else
                            {
                                // Any other card size on a memory-card connection still gets an
                                // OmniKeySmartReader, but with CardReaderType.Unknown.
                                ReaderObject = new OmniKeySmartReader(atr.ReaderName, CardReaderType.Unknown);
                                ReaderObject.CardATR = atr.ATR;
                                return ReaderObject;
                            }
                        default:
                            return null;
                    }
                }
                catch
                {
                // Any exception during the ATR lookup or reader construction, including one thrown
                // by a reader constructor while connecting, is reported as no reader.
                return null;
                }
        }
        /// <summary>
        /// Each call runs a fresh detection with nothing cached, and it updates CardSize as a side
        /// effect.
        /// </summary>
        public ICardReader GetCardReaderInstance()
        {
            ICardReader ReaderObject = DetectCardReaderType();
            return ReaderObject;
        }

    }
}
