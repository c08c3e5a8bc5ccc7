namespace Prirovio.CardManager.Core.Enums.Reader
{
    /// <summary>
    /// A new reader starts Disconnected (0). The E_ names are the smart readers' spellings.
    /// </summary>
    public enum ReaderState
    {
        Disconnected = 0,
        E_DISCONNECTED = Disconnected,
        Connected = 1,
        E_CONNECTED = Connected
    }
}
