namespace Prirovio.CardManager.Core.Enums.Card
{
    /// <summary>
    /// Card capacity in bytes. It travels to the client as an int, and a client value of 32768 or
    /// more skips the size check, so every member stays below that.
    /// </summary>
    public enum CardSize
    {
        SIMStandardSize = 256,
        SIMMicroSIM = 512,
        MifareClassic1K = 1024,
        MifareDesFire2K = 2048,
        MifareClassic4K = 4096,
        ISO15693 = 8192
    }
}
