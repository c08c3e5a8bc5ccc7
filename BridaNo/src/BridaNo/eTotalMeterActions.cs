namespace BridaNo
{
    /// <summary>
    /// Each member's value is a bit position in a status word, not a mask; Bit4 is 4, so its mask
    /// is 1 &lt;&lt; 4 = 0x10.
    /// </summary>
    public enum eTotalMeterActions
    {
        Bit0 = 0x00,//复位
        Bit1 = 0x01,//流量计断线
        Bit2 = 0x02,//转为全7F
        Bit3 = 0x03,//恢复正常状态
        Bit4 = 0x04,//开阀
        Bit5 = 0x05,//关阀
        Bit6 = 0x06,//电池电压低
        Bit7 = 0x07,//流量计停止
        Bit8 = 0x08,//强磁干扰
        Bit9 = 0x09,//流量计反向
        Bit10 = 0x0A,//流量过载
        Bit11 = 0x0B,//阀门断线
        Bit12 = 0x0C,//非用气量超差
        Bit13 = 0x0D,//超系数
        Bit14 = 0x0E,//报警余额
        Bit15 = 0x0F,//报警余额断线
        Bit16 = 0x10,//开盖
        Bit17 = 0x11,//开盖开关断线
        Bit18 = 0x12,//关盖开关断线
        Bit19 = 0x13,//上报补充型甲烷传感器维修时遇明火报警
        Bit20 = 0x14,//上报补充型甲烷传感器维修时遇明火报警
    }
}
