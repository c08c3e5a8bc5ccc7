/*
 * Exposes the card size, a settable supported-readers string and a factory method that returns an
 * ICardReader.
 */
using Prirovio.CardManager.Core.Enums.Card;

namespace Prirovio.CardManager.Core.Abstractions
{
    public interface ICardReaderProvider
    {
        CardSize CardSize { get; }

        string _readersSupportedList { get; set; }

        ICardReader GetCardReaderInstance();
    }
}
