namespace Prirovio.CardManager.Core.Enums.Card
{
    /// <summary>
    /// Error names sent to the client as text. None is 0, the value readers start with.
    /// </summary>
    public enum CardManagementErrors
    {
        None = 0,
        CardHasBeenRemoved,
        InvalidCard,
        ErrorWhileReadingCard,
        Init_Card_Failed,
        General_Error,
        Failed_to_disconnect
    }
}
