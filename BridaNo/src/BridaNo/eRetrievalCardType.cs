namespace BridaNo
{
    public enum eRetrievalCardType:int
    {
        /// <summary>
        /// Selects which value is read back from a card.
        /// </summary>
        PriceSchedule= 0x00, // 读策略
        Deductions=0x01, // 扣费次数
        OffTimes=0x02, // 关阀次数
        ClientId=0x03, // 客户编号
        ThisCharge=0x04, // 本次充值量
        ReadingsQuantity=0x05, // 抄表量
        CreditBalance=0x06, // 信用余额
        MeterState=0x07, // 表状态
    }
}
