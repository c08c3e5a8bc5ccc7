/*
 * Keeps one shared card reader for the process, created through CardReaderProvider and rebuilt
 * when it no longer matches the card that is present. Each read of Instance takes a lock, creates
 * a reader if none exists or its type is Unknown, and otherwise compares the current ATR with the
 * cached reader, replacing the reader on any mismatch. Reset clears the cached reader so the next
 * read creates a new one.
 */
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.CardReaders;
using Prirovio.CardManager.CardReaders.Receiver;

namespace Prirovio.CardManager.Utility
{
    class CardReaderInstance
    {
        private static readonly object _cardReaderInstanceLock = new object();

        /// <summary>
        /// Handed to each new provider, so a change takes effect only when a reader is next
        /// created.
        /// </summary>
        public static string _readersSupportedList;

        private static ICardReader _currentInstance = null;

        /// <summary>
        /// Card size the provider reported when the current reader was created; Instance compares
        /// it with the ATR's size to notice a different card.
        /// </summary>
        private static int _cardSize;
        public static ICardReader Instance
        {
            get
            {
                lock (_cardReaderInstanceLock)
                {
                    if(_currentInstance == null || _currentInstance.CardReaderType == Core.Enums.Card.CardReaderType.Unknown)
                    {
                        ICardReaderProvider provider = new CardReaderProvider();
                        provider._readersSupportedList = _readersSupportedList;
                        _currentInstance = provider.GetCardReaderInstance();
                        _cardSize = (int)provider.CardSize;
                    }
                    else
                    {
                        DataATR dataATR = SCard.GetATR();
                        // Rebuilds when no ATR is returned, its text is empty, the connection or
                        // reader type differs, or the card size changed; a null dataATR makes the
                        // left side true, so the || stops before CardSize is read.
                        if(
                            !(dataATR != null && !string.IsNullOrEmpty(dataATR.ATR) && 
                                _currentInstance.CardConnectionType == dataATR.ConnectionType 
                                && _currentInstance.CardReaderType == dataATR.ReaderType) 
                            ||
                            (_cardSize != (int)dataATR.CardSize)
                            )
                        {
                            ICardReaderProvider provider = new CardReaderProvider();
                            provider._readersSupportedList = _readersSupportedList;
                            _currentInstance = provider.GetCardReaderInstance();
                            _cardSize = (int)provider.CardSize;
                        }
                    }
                    return _currentInstance;
                }
            }
        }

        public static int CardSize
        {
            get
            {
                return _cardSize;
            }
        }

        public static void Reset()
        {
            _currentInstance = null;
        }
    }
}
