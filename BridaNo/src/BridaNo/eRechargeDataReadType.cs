/*
 * Selects which recharge record field is read: value, time or count.
 */
namespace BridaNo
{
    public enum eRechargeDataReadType : int
    {
        RechargeValue = 0,      // 充值代码
        RechargeDateTime = 1,   // 充值时间
        RechargeIndex = 2,      // 充值次数
    }
}
