namespace BridaNo
{
    /// <summary>
    /// Reader-level results, distinct from the card status words in eCPUErrorCode; zero is success.
    /// </summary>
    public enum eCardReaderErrorCode : int
    {
        SUCCESS = 0,                 // 成功
        NOCARD = 1,                  // 无卡
        NotConnectCardReader = 2,    // 未连接读卡器
        KeyAError = 3,//读取密钥A出错
        KeyBError = 4,//读取密钥B出错
        DisConnectError = 5,//读取读卡器软件版本出错
        RFResetFailed = 6, //复位读卡器错误
        ConfigCardFailed = 7, //配置读卡器参数错误
        ReadCardError = 8,//读卡错误
        WriteCardError = 9,//写卡错误
        SearchCardFailed = 10, //读卡违法
        /// <summary>
        /// Values jump from 10 to 20, so new codes must not assume the range is contiguous.
        /// </summary>
        ParameterError = 20, //参数错误
        ChangePWDFailed = 21,   // 修改密钥失败
        ReadCardIdFailed = 22, // 读取卡ID失败
        CPUResetFailed = 23, // 复位卡失败（无卡/多卡）
        CPUCommandFailed = 24,// 发送CPU命令错误
        DESFailed = 25,// DES加解密错误
    }
}
