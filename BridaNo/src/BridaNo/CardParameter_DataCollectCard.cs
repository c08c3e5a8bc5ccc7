using DALVAREL.Models;
namespace BridaNo
{
    /// <summary>
    /// 数据采集卡数据
    /// </summary>
    public class CardParameter_DataCollectCard
    {
        /// <summary>
        /// 表身份信息
        /// </summary>
        public MeterID meterID;
        /// <summary>
        /// 客户身份信息
        /// </summary>
        public ClientID clientID;
        /// <summary>
        /// 定价方案/阶梯价格
        /// </summary>
        public PriceSched priceSched;
        /// <summary>
        /// 扣费费率信息/日基本费扣费情况
        /// </summary>
        public Deductions deductions;
        /// <summary>
        /// 关阀时段设置/未用气标志和用气时间信息
        /// </summary>
        public OffTimes offTimes;
        /// <summary>
        /// 本次信用信息（判断）
        /// </summary>
        public ThisCreditInfo thisCreditInfo;
        /// <summary>
        /// 抄表次数/购气次数信息
        /// </summary>
        public ReadingsQty readingsQty;
        /// <summary>
        /// 表内现有余量信息
        /// </summary>
        public CreditBalance creditBalance;
        /// <summary>
        /// 表状态信息
        /// </summary>
        public MeterState meterState;
    }
}
