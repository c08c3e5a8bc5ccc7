namespace Prirovio.CardManager.Core.Enums.Card
{
    /// <summary>
    /// Unknown is 0 and the real types start at 1, because the reader engine passes
    /// (int)type - 1 as the native slot index. The upper-case names are the spellings the card
    /// manager compares with, so they share the values the readers set.
    /// </summary>
    public enum CardConnectionType
    {
        Unknown = 0,
        Unkown = Unknown,
        Undefined = Unknown,
        Contactless = 1,
        CONTACTLESS = Contactless,
        MemoryCard = 2,
        MEMORY = MemoryCard,
        Contact = 3,
        CONTACT = Contact,
        Direct = 4,
        PCSC_CONNECT = 5,
        CONNECT = 6
    }
}
