namespace Prirovio.GemCard
{
    /// <summary>
    /// A card reached through a reader: connect by reader name, exchange APDUs, disconnect.
    /// </summary>
    public abstract class CardBase
    {
        public abstract string[] ListReaders();

        /// <summary>
        /// Throws when the reader cannot be connected (no such reader, no card).
        /// </summary>
        public abstract void Connect(string reader, SHARE share, PROTOCOL protocol);

        public abstract void Disconnect(DISCONNECT disposition);

        public abstract byte[] GetAttribute(SCARD_ATTR_VALUE attribute);

        public abstract APDUResponse Transmit(APDUCommand command);
    }
}
