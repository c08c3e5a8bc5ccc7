/*
 * Groups one message's method, reader type, port, provider, card data and verification; the two
 * nullable ints stay null, not zero, when unset.
 */
using Prirovio.CardManager.Core.Models.Security;

namespace Prirovio.CardManager.Utility.Models
{
    class MessageModel
    {
        public int? method { get; set; }
        public int? readertype { get; set; }
        public string comPort { get; set; }
        public string meterProvider { get; set; }
        public CardBuffer cardBuffer { get; set; }
        public Verification verification { get; set; }
    }
}
