/*
 * Supplies fixed string keys for card reader values; each key's text equals its member name.
 */
namespace DALVAREL.Models
{
    public static class CardReaderServiceNames
    {
        public const string UniqueId = "UniqueId";
        public const string CardBuffer = "CardBuffer";
        public const string CardSize = "CardSize";
        public const string IsNewCard = "IsNewCard";
        public const string CardInterface = "CardInterface";
    }
}
