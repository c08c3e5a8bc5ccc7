//CPU卡处理错误代码类型
namespace BridaNo
{
    /// <summary>
    /// Each member is a two-byte card status word, with SW1 in the high byte and SW2 in the low
    /// byte, so 0x6982 splits into SW1 0x69 and SW2 0x82.
    /// </summary>
    public enum eCPUErrorCode : int
    {
        SUCCESS = 0x9000,
        ReturnDataError = 0x6281,
        AuthorKeyFailed = 0x6283,
        WriteEEPROMFailed = 0x6581,

        ErrorLength = 0x6700,
        NotExternalKey = 0x6981,
        NoKeyPermission = 0x6982,
        AuthorMethodlocked = 0x6983,
        NotUsePermission = 0x6985,
        NoSafeMessage = 0x6987,
        LecelError = 0x6A80,
        NotSupportFun = 0x6A81,
        KeyFileNotFound = 0x6A82,
        KeyFileFill = 0x6A84,
        PParameterError = 0x6A86,
        KeyNotFound = 0x6A88,
        /// <summary>
        /// The low nibble of these three matches the retry count in each name, so 0x63C2 means two
        /// tries left.
        /// </summary>
        KeyCanTryZero = 0x63C0,
        KeyCanTryOne = 0x63C1,
        KeyCanTryTwo = 0x63C2,
        ErrorSafeInfo = 0x9302,
        ParameterError = 0x6B00,
        ProtectionError = 0x9403,

        /// <summary>
        /// These two values sit below every status word above, so they cannot collide with a card
        /// reply.
        /// </summary>
        LocalParameterError = 0x0001,
        UnKonowError = 0x0000, 
    }
}
