//气量计算模式
namespace BridaNo
{
    /// <summary>
    /// Chooses whether a recharge is counted in volume or in money.
    /// </summary>
    public enum eCalculateMode : int
    {
        /// <summary>
        /// 按气量计算
        /// </summary>
        ByVolume = 0x00,
        /// <summary>
        /// 按金额计算
        /// </summary>
        ByCurrency = 0x01
    }
}
