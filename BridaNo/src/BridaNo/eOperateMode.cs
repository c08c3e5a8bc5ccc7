namespace BridaNo
{
    /// <summary>
    /// 枚举：操作模式
    /// </summary>
    public enum eOperateMode : int
    {
        /// <summary>
        /// Card operation chosen for a write session; the two clear modes differ by the key used,
        /// as their comments state.
        /// </summary>
        WRITECARD = 0,            //写卡
        CREATECARD = 1,           //发二代卡
        CLEARCARD_MODE0 = 2,      //密钥1一次性清卡（初始化卡）
        INITFUNCTION = 3,         //初始化卡（重置卡片各参数）。
        CLEARCARD_MODE1 = 4,      //密钥2重新充值策略清卡
    }
}
