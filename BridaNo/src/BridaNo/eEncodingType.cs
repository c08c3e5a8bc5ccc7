using System;

namespace BridaNo
{
    /// <summary>
    /// 编码格式
    /// </summary>
    public enum eEncodingType : int
    {
        //基本格式
        /// <summary>
        /// Hex格式
        /// </summary>
        Hex = 0,
        /// <summary>
        /// BCD格式
        /// </summary>
        BCD = 1,
        //扩展格式
        /// <summary>
        /// 枚举类型
        /// </summary>
        Enum=10,
        /// <summary>
        /// 枚举类型按位
        /// </summary>
        Enum_Bit=11,
        /// <summary>
        /// Minute+Hour
        /// </summary>
        DateTime_mmHH = 20,
        /// <summary>
        /// Second+Minite+Hour
        /// </summary>
        DateTime_ssmmHH = 21,
        /// <summary>
        /// Day+Month+Year
        /// </summary>
        DateTime_ddMMyy = 22,
       /// <summary>
       /// Minute+hour+Day+Month+Year
       /// </summary>
        DateTime_mmHHddMMyy = 23,
        /// <summary>
        /// ww/ss/mm/hh/dd/MM/yy
        /// </summary>
        DateTime_ssmmHHWWddMMyy = 24,
        /// <summary>
        /// ss/mm/hh/dd/MM/yy
        /// </summary>
        DateTime_ssmmHHddMMyy = 25,
        /// <summary>
        /// 字符串转换为HEX
        /// </summary>
        HexString = 30,
        /// <summary>
        /// 表计地址
        /// </summary>
        MeterAddress=31,
        /// <summary>
        /// 反转HexString 高位和低位
        /// </summary>
        ReverseHexString = 32,
        /// <summary>
        /// 按位解析
        /// </summary>
        BitsInBytesAsBool=40,
        /// <summary>
        ///Bit转换为HEX 
        /// </summary>
        BitsAsHex=41,
        /// <summary>
        /// 电量
        /// </summary>
        BatteryVoltage=42,
        /// <summary>
        /// NBIOT信号强度
        /// </summary>
        NBIotSignalStrength=43,
        /// <summary>
        /// 单位m3小数位3位 10进制数据去除符号
        /// </summary>
        Hex_BillData=50,
        /// <summary>
        /// 单位m3小数位3位 10进制数据
        /// </summary>
        Hex_Volume=51,
        /// <summary>
        /// 单位元（RMB）小数位2位 10进制数据
        /// </summary>
        Hex_Currency=52,
        /// <summary>
        /// 单位m3小数位3位 10进制数据
        /// </summary>
        SignedHex_BillData=53,
        /// <summary>
        /// QHJ微功耗 小数位2位 10进制数据
        /// </summary>
        SignedHex_RTC=54,
        /// <summary>
        /// QHJ微功耗小数位2位 10进制数据
        /// </summary>
        SignedHex_Temperature=55,
        /// <summary>
        /// 常规数据单位小数位依照正负 10进制数据
        /// </summary>
        SignedHex=56,
        /// <summary>
        /// 字符串
        /// </summary>
        ASCII=60,
    }
}
