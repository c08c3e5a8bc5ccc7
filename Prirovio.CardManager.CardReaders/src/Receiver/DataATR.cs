/*
 * Carries one ATR lookup result from SCard: the ATR hex text plus the card size, connection type,
 * reader name, reader type and reader index used to choose a reader.
 */
using Prirovio.CardManager.Core.Enums.Card;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    public class DataATR
    {
        public string ATR { get; set; }
        public CardSize CardSize { get; set; }
        public CardConnectionType ConnectionType { get; set; } = CardConnectionType.Unknown;
        public string ReaderName { get; set; }
        public CardReaderType ReaderType { get; set; } = CardReaderType.Unknown;
        public int ReaderIndex { get; set; }
    }
}
