namespace BridaNo
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum eMeterEventType:int
    {
        /// <summary>
        /// Zero marks no event; codes 0x01 and above are meter events, and 0x0D is not defined.
        /// </summary>
        Invalid=0x00,
        /// <summary>
        /// 开盖
        /// </summary>
        OpenCover=0x01,
        /// <summary>
        /// 复位
        /// </summary>
        Reset=0x02,
        /// <summary>
        /// 强磁
        /// </summary>
        MagnetismDisturbance=0x03,
        /// <summary>
        /// 开阀错误
        /// </summary>
        OpenValveError=0x04,
        /// <summary>
        /// 关阀错误
        /// </summary>
        CloseValveError=0x05,
        /// <summary>
        /// 流量超量程
        /// </summary>
        FlowExceeded=0x06,
        /// <summary>
        /// 流量异常
        /// </summary>
        FlowReverse=0x07,
        /// <summary>
        /// 表内电池低
        /// </summary>
        PowerLow=0x08,
        /// <summary>
        /// 无线通讯异常
        /// </summary>
        WirelessCommunication=0x09,
        /// <summary>
        /// 余额低报警
        /// </summary>
        BalanceDropToAlarm=0x0A,
        /// <summary>
        /// 余额透支
        /// </summary>
        BalanceDropTo0=0x0B,
        /// <summary>
        /// 余额过透支金额
        /// </summary>
        BalanceDropToOverDraft=0x0C,
        /// <summary>
        /// 晶体停振
        /// </summary>
        CrystalStop=0x0E,
        /// <summary>
        /// 阀门动作
        /// </summary>
        ValveOperate=0x0F,
        /// <summary>
        /// 电池更换
        /// </summary>
        ChangeBattery=0x10,
        /// <summary>
        /// 透支开阀?
        /// </summary>
        ReCloseValve=0x11,
        /// <summary>
        /// 表自己的时间被重新设置
        /// </summary>
        ResetMeterTime=0x12,
        /// <summary>
        /// 电池被拔出
        /// </summary>
        PullOutBattery=0x13,
        /// <summary>
        /// 测量元件断线
        /// </summary>
        MeasurementLineBroken=0x14,
        /// <summary>
        /// 阀门断线
        /// </summary>
        ValveLineBroken=0x15,
        /// <summary>
        /// 读表卡
        /// </summary>
        ReadCard=0x81,//充值卡和读表卡，

        /// <summary>
        /// Card events use the 0x80 range, apart from the meter's own events below it.
        /// </summary>
        ReadIllegalCard=0x82,//非法卡
        

    }
}
