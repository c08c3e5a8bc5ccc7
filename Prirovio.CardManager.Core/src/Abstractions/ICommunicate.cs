/*
 * Declares the connect and disconnect pair that ICardReader inherits.
 */
namespace Prirovio.CardManager.Core.Abstractions
{
    public interface ICommunicate
    {
        void Connect();
        void Disconnect();
    }
}
