/*
 * Holds a DI data dictionary as three embedded text tables, plus the classes that hold its entries
 * in object form. Rows in the tables refer to one another by ID. A DISchemeFileList row names an
 * encoding format from DIEncodingFormatFileList and, for bit-field items, an enum set from
 * DIEnumValueFileList, with -1 where there is none. DIIndex groups DIItemBase entries under one
 * DI, and each item carries both those IDs and slots for the matching DIEncodingFormat and
 * DIEnumValue. DIEncodingFormat and DIEnumValue sort by ID through CompareTo, and DIEnumValue
 * turns value text such as "0=No;1=Yes" into two maps for lookups in both directions.
 */
using System;
using System.Collections.Generic;

namespace BridaNo
{
    /// <summary>
    /// Each constant above PriceSchemeMode_NonCumulative equals a name in DIEnumValueFileList:
    /// Prepaid and Postpaid match PayMode, Dollar and NIS match CurrencySign, and Correct and Error
    /// match set 7. Name lookups in DIEnumValue compare text exactly, so a spelling change in a
    /// table row must be made in the matching constant too.
    /// </summary>
    public class DIConstDefine
    {
        #region DI字典_枚举值定义
        public const string Const_SwitchOn = "On";//打开
        public const string Const_SwitchOff = "Off";//关闭
        public const string Const_Postpaid = "Postpaid";//后付费
        public const string Const_Prepaid = "Prepaid";//预付费
        public const string Const_Currency = "Currency";//金额
        public const string Const_Volume = "Volume";//气量
        public const string Const_Dollar = "$";
        public const string Const_NIS = "NIS";
        public const string Const_Yes = "Yes";
        public const string Const_No = "No";
        public const string Const_Correct = "Correct";//活跃、工作状态
        public const string Const_Error = "Error";//断开、故障状态
        public const string PriceSchemeMode_NonCumulative = "NonCumulative";
        public const string PriceSchemeMode_Cumulative = "Cumulative";
        #endregion

        #region DI字典_枚举文件定义
        /// <summary>
        /// Each row is an enum set ID, a display name and a value text of number=name pairs split
        /// by ';', which is the form DIEnumValue.Parse reads. The value text holds no commas, so
        /// the first two commas separate the columns. Numbers need not be consecutive: DayOfWeek
        /// uses the bit weights 1, 2, 4 up to 64, so a combined day mask such as 3 has no entry for
        /// ValueToName to return.
        /// </summary>
        public static List<string> DIEnumeValueFileList = new List<string>
        {
            #region 00010000_0FFF0000，枚举、状态、控制很有用的字位
            "1,YES/NO,0=No;1=Yes",
            "2,On/Off,0=Off;1=On",
            "3,Measuring mode,0=Volume;1=Currency",
            "4,Decimal places(1-0.001),0=1;1=0.1;2=0.01;3=0.001",
            "5,Decimal places(1-0.001),0=1;1=0.1;2=0.01;3=0.001",
            "6,DayOfWeek,1=Mon;2=Tue;4=Wed;8=Thu;16=Fri;32=Sat;64=Sun",
            "7,Correct/Error,0=Correct;1=Error",
            "8,Open/Close,0=Close;1=Open",
            "9,CurrencySign,0=NIS;1=$",
            "10,SGCType,0=Init;1=Default;2=Unique;3=Normal",
            "11,KeyVersion,0=V1;1=V2;2=V3;3=V4;4=V5;5=V6;6=V7;7=V8;8=V9",
            "12,PayMode,0=Prepaid;1=Postpaid",
            "13,RTCParamError,0=ParamOK;1=ParamError",
            "14,RTCVirtualAdjustMode,0=AlwaysOFF;1=AlwaysOn",
            "15,StepTariffMode,0=Steps;1=Continuous",
            "16,Settlement mode,0=Prepaid/Postpaid Mode;1=Limited mode;2=Mixed mode",
            #endregion
        };
        #endregion

        #region DI字典_编码格式定义
        /// <summary>
        /// Each row is a format ID, display name, encoding type name, scale and byte count. For
        /// example, row 1 is a 2-byte BCD value at scale 0.1, and row 24 spans 7 bytes, one per
        /// field pair in ss mm HH WW dd MM yy. IDs skip ranges such as 11 to 19, so a format has to
        /// be found by its ID, not by its row position. The type names Enum_Bit and BitsAsHex are
        /// the eEncodingType members that GetBytesLength treats as one byte.
        /// </summary>
        public static List<string> DIEncodingFormatFileList = new List<string>
        {
            #region 基础格式0x0001~0x0FFF
            "1,BCD_2.1,BCD,0.1,2",
            "2,HEX_4,Hex,1,4",
            "3,Volume/Currency_4,Hex_BillData,1,4",
            "4,Volume/Currency_5,Hex_BillData,1,5",
            "5,Volume_4,Hex_Volume,1,4",
            "6,Currency_4,Hex_Currency,1,4",
            "7,HEX_2,Hex,1,2",
            "8,HEX_1,Hex,1,1",
            "9,Volume_2,Hex_Volume,1,2",
            "10,6 months holiday,BitsInBytesAsBool,1,24",
            "20,DateTime_mmHH,DateTime_mmHH,1,2",
            "21,DateTime_ssmmHH,DateTime_ssmmHH,1,3",
            "22,DateTime_ddMMyy,DateTime_ddMMyy,1,3",
            "23,DateTime_mmHHddMMyy,DateTime_mmHHddMMyy,1,5",
            "24,DateTime_ssmmHHWWddMMyy,DateTime_ssmmHHWWddMMyy,1,7",
            "30,Hexstring_8,HexString,1,8",
            "31,MeterAddress,MeterAddress,1,6",
            "32,HEX2.1,Hex,0.1,2",
            "33,BatteryVoltage,BatteryVoltage,1,2",
            "34,BCD_1,BCD,1,1",
            "35,HEXString_24,HexString,1,24",
            "36,Token,HexString,1,10",
            "37,HEXString_2Byte,HexString,1,2",
            "38,HEXString_42,HexString,1,42",
            "39,HEXString_3Byte,HexString,1,3",
            "40,Enum_Bit_1,Enum_Bit,1,1",
            "41,Enum_Bit_2,Enum_Bit,1,2",
            "42,4BitsHex,BitsAsHex,1,4",
            "43,SignedBillingData4B,SignedHex_BillData,1,4",
            "44,ASCII_6,ASCII,1,6",
            "45,ASCII_16,ASCII,1,16",
            "46,ASCII_32,ASCII,1,32",
            "47,ASCII_48,ASCII,1,48",
            "48,ASCII_5,ASCII,1,5",
            "50,STS TID,Hex,1,3",
            "52,NBIot signal strenth,NBIotSignalStrength,1,1",
            "53,RTC Adjust 4Bytes,SignedHex_RTC,1,4",
            "54,HexString_10,HexString,1,10",
            "55,Temperature,SignedHex_Temperature,1,2",
            "56,2Bytes Version,ReverseHexString,1,2",
            "57,SignedHex_4B,SignedHex,1,4",
            "58,ASCII_2,ASCII,1,2",
            "59,Currency_2,Hex_Currency,1,2",
            "60,HEXString_48,HexString,1,48",
            #endregion
        };
        #endregion

        #region DI字典_数据定义
        /// <summary>
        /// Columns are: DI in hex, group name, a mode column (2 on parameter groups, 0 on metering,
        /// balance and event groups), byte length of the whole DI, item index, item name, encoding
        /// ID, enum ID or -1, byte offset and bit offset. Addresses advance by the DI length:
        /// 01000200 (4 bytes) is followed by 01000204 (2), then 01000206 (2), then 01000208.
        /// Multi-item DIs repeat the DI columns. For 01000708 the twelve 4-byte months sit at byte
        /// offsets 0 to 44 of 48, and for 01000206 the bit offset wraps to 0 at item 8 as the byte
        /// offset becomes 1.
        /// </summary>
        public static List<string> DISchemeFileList = new List<string>
        {
            #region 集采要求DI
            #region 计量控制字、结算控制字(2字节)
            "00000000,计量控制字,2,1,0,Paid mode,40,12,0,0",
            "00000000,计量控制字,2,1,1,Pulse unit,41,4,0,1",
            "00000000,计量控制字,2,1,2,结算模式,41,3,0,4",
            "00000000,计量控制字,2,1,3,自动清除污垢,40,2,0,6",
            "00000001,结算控制字,2,1,0,价格精度,41,5,0,0",
            "00000001,结算控制字,2,1,1,结算精度,41,4,0,2",
            "00000001,结算控制字,2,1,2,货币符号,40,9,0,4",
            "00000001,结算控制字,2,1,3,显示'K'符号,40,2,0,5",
            #endregion

            #region 客户信息、表参数
            //			客户信息
            "01000000,用户号clientID,2,4,0,clientID,2,-1,0,0",
            "01000004,客户类型clientCat,2,1,0,clientCat,8,-1,0,0",
            "01000005,客户活动clientActivity,2,1,0,clientActivity,8,-1,0,0",
            "01000006,污水附加费sewdgeSrv,2,1,0,sewdgeSrv,8,-1,0,0",
            "01000007,单元号noOfUnits,2,2,0,noOfUnits,7,-1,0,0",
            //			表参数
            "01000100,表序号meterID,2,4,0,meterID,2,-1,0,0",
            "01000104,表计口径meterDimention,2,1,0,meterDimention,8,-1,0,0",
            "01000105,制造日期meterOrigin,2,2,0,meterOrigin,7,-1,0,0",
            "01000107,制造商代码meterMan,2,2,0,meterMan,58,-1,0,0",
            "01000109,预付费/后付费模式chargeMode,2,1,0,chargeMode,8,-1,0,0",
            #endregion

            #region 参数DI：01000200H-01000300H volume Tariff
            "01000200,按月扣除的附加费monthFees,2,4,0,monthFees,6,-1,0,0",             //月附加费
            "01000204,根据使用量扣费的系数perMeterFees,2,2,0,perMeterFees,7,-1,0,0",      //用量附加费
            "01000206,阶梯价格模式Pricing,2,2,0,阶梯1价格模式,40,15,0,0",
            "01000206,阶梯价格模式Pricing,2,2,1,阶梯2价格模式,40,15,0,1",
            "01000206,阶梯价格模式Pricing,2,2,2,阶梯3价格模式,40,15,0,2",
            "01000206,阶梯价格模式Pricing,2,2,3,阶梯4价格模式,40,15,0,3",
            "01000206,阶梯价格模式Pricing,2,2,4,阶梯5价格模式,40,15,0,4",
            "01000206,阶梯价格模式Pricing,2,2,5,阶梯6价格模式,40,15,0,5",
            "01000206,阶梯价格模式Pricing,2,2,6,阶梯7价格模式,40,15,0,6",
            "01000206,阶梯价格模式Pricing,2,2,7,阶梯8价格模式,40,15,0,7",
            "01000206,阶梯价格模式Pricing,2,2,8,阶梯9价格模式,40,15,1,0",
            "01000206,阶梯价格模式Pricing,2,2,9,阶梯10价格模式,40,15,1,1",
            "01000206,阶梯价格模式Pricing,2,2,10,阶梯11价格模式,40,15,1,2",
            "01000206,阶梯价格模式Pricing,2,2,11,阶梯12价格模式,40,15,1,3",
            "01000206,阶梯价格模式Pricing,2,2,12,阶梯13价格模式,40,15,1,4",
            "01000206,阶梯价格模式Pricing,2,2,13,阶梯14价格模式,40,15,1,5",
            "01000206,阶梯价格模式Pricing,2,2,14,阶梯15价格模式,40,15,1,6",
            "01000206,阶梯价格模式Pricing,2,2,15,阶梯16价格模式,40,15,1,7",
            "01000208,预设阶梯1价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "0100020C,预设阶梯2价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000210,预设阶梯3价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000214,预设阶梯4价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000218,预设阶梯5价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "0100021C,预设阶梯6价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000220,预设阶梯7价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000224,预设阶梯8价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000228,预设阶梯9价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "0100022C,预设阶梯10价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000230,预设阶梯11价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000234,预设阶梯12价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000238,预设阶梯13价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "0100023C,预设阶梯14价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000240,预设阶梯15价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000244,预设阶梯16价格aPrice,2,4,0,aPrice,6,-1,0,0",
            "01000248,预设阶梯1结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100024A,预设阶梯2结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100024C,预设阶梯3结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100024E,预设阶梯4结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000250,预设阶梯5结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000252,预设阶梯6结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000254,预设阶梯7结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000256,预设阶梯8结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000258,预设阶梯9结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100025A,预设阶梯10结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100025C,预设阶梯11结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "0100025E,预设阶梯12结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000260,预设阶梯13结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000262,预设阶梯14结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000264,预设阶梯15结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000266,预设阶梯16结束量aStepMax,2,2,0,aStepMax,9,-1,0,0",
            "01000268,价格启用时间appDate,2,3,0,appDate,22,-1,0,0",
            "0100026B,污水比例swgPerCent,2,2,0,swgPerCent,7,-1,0,0",
            "0100026D,污水单价swgPrice,2,4,0,swgPrice,6,-1,0,0",
            #endregion

            #region 参数DI：01000300H-010003FFH monthly fxed fees
            "01000300,其他扣费Deductions的月费用,2,4,0,monthFees,6,-1,0,0",
            "01000304,月费用启用日期appDate,2,3,0,appDate,22,-1,0,0",
            "01000307,待扣除月份数month,2,1,0,month,8,-1,0,0",
            #endregion

            #region 用户时间政策：01000400~
            "01000400,友好时段OffTimes的工作日定义,2,1,0,星期天,40,1,0,0",
            "01000400,友好时段OffTimes的工作日定义,2,1,1,星期1,40,1,0,1",
            "01000400,友好时段OffTimes的工作日定义,2,1,2,星期2,40,1,0,2",
            "01000400,友好时段OffTimes的工作日定义,2,1,3,星期3,40,1,0,3",
            "01000400,友好时段OffTimes的工作日定义,2,1,4,星期4,40,1,0,4",
            "01000400,友好时段OffTimes的工作日定义,2,1,5,星期5,40,1,0,5",
            "01000400,友好时段OffTimes的工作日定义,2,1,6,星期6,40,1,0,6",
            "01000401,断水时刻CutOffTime,2,1,0,CutOffTime,8,-1,0,0",
            "01000402,友好时段时长GracePeriod,2,1,0,GracePeriod,8,-1,0,0",
            "01000403,开始工作时刻WStartHr,2,1,0,时间,8,-1,0,0",
            "01000404,结束工作时刻WEndHr,2,1,0,时间,8,-1,0,0",
            "01000405,单年节假日,2,48,0,节假日,60,-1,0,0",
            #endregion

            #region 账户DI：01000500~
            "01000500,本次充值ThisCreditInfo的充值金额,2,4,0,chargeAmount,6,-1,0,0",
            "01000504,告警比例cutOffWarnLmt,2,1,0,cutOffWarnLmt,8,-1,0,0",
            "01000505,充值号chargeNo,2,4,0,chargeNo,2,-1,0,0",
            "01000600,透支金额OverDraftCrefit,2,4,0,允许透支总金额,6,-1,0,0",
            #endregion

            #region 计量信息
            "01000700,量记录ReadingsQty的总使用量,0,4,0,reading,5,-1,0,0",
            "01000704,逆向使用量quantityTotalNeg,0,4,0,quantityTotalNeg,5,-1,0,0",
            "01000708,最近12个月使用量monthConusmption,0,48,0,倒数第1个月使用量,5,-1,0,0",
            "01000708,最近12个月使用量monthConusmption,0,48,1,倒数第2个月使用量,5,-1,4,0",
            "01000708,最近12个月使用量monthConusmption,0,48,2,倒数第3个月使用量,5,-1,8,0",
            "01000708,最近12个月使用量monthConusmption,0,48,3,倒数第4个月使用量,5,-1,12,0",
            "01000708,最近12个月使用量monthConusmption,0,48,4,倒数第5个月使用量,5,-1,16,0",
            "01000708,最近12个月使用量monthConusmption,0,48,5,倒数第6个月使用量,5,-1,20,0",
            "01000708,最近12个月使用量monthConusmption,0,48,6,倒数第7个月使用量,5,-1,24,0",
            "01000708,最近12个月使用量monthConusmption,0,48,7,倒数第8个月使用量,5,-1,28,0",
            "01000708,最近12个月使用量monthConusmption,0,48,8,倒数第9个月使用量,5,-1,32,0",
            "01000708,最近12个月使用量monthConusmption,0,48,9,倒数第10个月使用量,5,-1,36,0",
            "01000708,最近12个月使用量monthConusmption,0,48,10,倒数第11个月使用量,5,-1,40,0",
            "01000708,最近12个月使用量monthConusmption,0,48,11,倒数第12个月使用量,5,-1,44,0",

            #endregion

            #region 账户余额
            "01000800,余额CreditBalance的剩余金额,0,4,0,remainCredit,6,-1,0,0",
            "01000804,使用的透支金额overDraftCredit,0,4,0,usedoverDraftCredit,6,-1,0,0",
            "01000808,消费金额consumedCredit,0,4,0,consumedCredit,6,-1,0,0",
            "0100080C,累计充值cumlativeCharge,0,4,0,cumlativeCharge,6,-1,0,0",

            "01000810,月附加费启用日期appDate,0,3,0,appDate,22,-1,0,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,0,倒数第1个月使用金额,6,-1,0,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,1,倒数第2个月使用金额,6,-1,4,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,2,倒数第3个月使用金额,6,-1,8,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,3,倒数第4个月使用金额,6,-1,12,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,4,倒数第5个月使用金额,6,-1,16,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,5,倒数第6个月使用金额,6,-1,20,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,6,倒数第7个月使用金额,6,-1,24,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,7,倒数第8个月使用金额,6,-1,28,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,8,倒数第9个月使用金额,6,-1,32,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,9,倒数第10个月使用金额,6,-1,36,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,10,倒数第11个月使用金额,6,-1,40,0",
            "01000813,最近12个月使用金额usedMonthly,0,48,11,倒数第12个月使用金额,6,-1,44,0",
            #endregion

            #region 事件
            "01000900,事件记录MState,0,8,0,2条事件记录MState,30,-1,0,0",
            #endregion
         #endregion
        };
        #endregion
    }   
    #region DI索引
    /// <summary>
    /// Groups under one DI string the items that share its bytes: DataLength spans the whole DI,
    /// while each DIItemBase carries its own start byte and start bit within it.
    /// </summary>
    public class DIIndex
    {
        public string DI;
        public int DataLength;
        public string Name = string.Empty;
        public eReadWriteMode ReadWriteMode = eReadWriteMode.RW;
        /// <summary>
        /// Created per instance, so adding items needs no null check and no two instances share a
        /// list.
        /// </summary>
        public List<DIItemBase> ItemList = new List<DIItemBase>();
    }
    #endregion

    #region 编码格式      
    /// <summary>
    /// One encoding format; implementing IComparable lets a list of formats be sorted by ID.
    /// </summary>
    public class DIEncodingFormat : IComparable
    {
        #region 成员变量
        public int ID = 0;
        public string Name = string.Empty;
        public eEncodingType EncodingFormatType;
        public eRateType RateType = eRateType.Rate_1;
        #endregion

        #region 构造函数和比较
        public DIEncodingFormat()
        {
        }
        /// <summary>
        /// Copies all five fields, Length included, from src into this instance; a null src returns
        /// without changing anything.
        /// </summary>
        public void CopyFrom(DIEncodingFormat src)
        {
            if (src == null)
            {
                return;
            }
            this.ID = src.ID;
            this.Name = src.Name;
            this.EncodingFormatType = src.EncodingFormatType;
            this.RateType = src.RateType;
            // Length is declared further down beside GetBytesLength but is copied here as well, so
            // a copy reports the same byte count.
            this.Length = src.Length;
        }
        /// <summary>
        /// Orders by ID alone, so two formats with equal IDs but different names compare as equal.
        /// A null or non-DIEncodingFormat argument gives 1, placing this instance after it.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null || !(obj is DIEncodingFormat))
            {
                return 1;
            }
            DIEncodingFormat objTarget = (DIEncodingFormat)obj;
            if (this.ID < objTarget.ID)
            {
                return -1;
            }
            else if (this.ID == objTarget.ID)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        #endregion

        #region 安全方法
        /// <summary>
        /// With the default of 1, an instance whose Length is never set reports one byte from
        /// GetBytesLength.
        /// </summary>
        public int Length = 1;
        public int GetBytesLength()
        {
            // Enum_Bit and BitsAsHex return 1 whatever Length holds: a BitsAsHex format with
            // Length 4 still reports 1, while a Hex format with Length 4 reports 4.
            if (this.EncodingFormatType == eEncodingType.Enum_Bit
                || this.EncodingFormatType == eEncodingType.BitsAsHex)
            {
                return 1;
            }

            return Length;
        }
        #endregion
    }
    #endregion

    #region 枚举值
    /// <summary>
    /// One enum set: ID and Name identify it, and the Value text, once parsed, fills two maps that
    /// convert between numbers and names.
    /// </summary>
    public class DIEnumValue : IComparable
    {
        #region 成员变量
        public int ID = 0;
        public string Name = string.Empty;//枚举表示或数据表示
        #endregion

        #region 构造函数和比较
        /// <summary>
        /// Copies only ID and Name; m_value and both maps keep this instance's own contents, so
        /// NameToValue and ValueToName on a fresh copy find nothing until Value is set.
        /// </summary>
        public void CopyFrom(DIEnumValue src)
        {
            if (src == null)
            {
                return;
            }
            this.ID = src.ID;
            this.Name = src.Name;
        }
        /// <summary>
        /// Same ID-only ordering as DIEncodingFormat.CompareTo; null or another type yields 1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null || !(obj is DIEnumValue))
            {
                return 1;
            }
            DIEnumValue objTarget = (DIEnumValue)obj;
            if (this.ID < objTarget.ID)
            {
                return -1;
            }
            else if (this.ID == objTarget.ID)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// Keeps the last text whose parse succeeded; empty until then.
        /// </summary>
        string m_value = string.Empty;
        public string Value 
        { 
            get { return m_value; }
            // Stores the text only when Parse returns true, so null, empty or malformed text
            // leaves the previous Value in place and raises no error.
            set { if( Parse(value) ){ m_value = value; } }
        }
        /// <summary>
        /// 解析valstring，如"0=No;1=Yes"
        /// </summary>
        /// <param name="valstring"></param>
        /// <returns></returns>
        public bool Parse(string valstring)
        {
            // Null or empty text fails before the maps are touched, so the earlier mappings
            // remain.
            if (string.IsNullOrEmpty(valstring))
            {
                return false;
            }

            //split
            List<string> list = new List<string>();

            // StringToList splits on ';'. A failed split or an empty list also returns before the
            // maps are cleared.
            if (!DataFormatProcessor.StringToList(valstring, ";", ref list, true, true) 
                || list == null || list.Count < 1)
            {
                return false;
            }

            // Both maps are cleared before the pairs are read, so a successful parse replaces the
            // previous set instead of merging into it.
            this.m_dic_NameValue.Clear();
            this.m_dic_ValueName.Clear();
            string strValue = string.Empty;
            string strName = string.Empty;
            int iValue = 0;
            foreach (string strItemValue in list)
            {
                // Each ';' item must split on '='; an item without one ends the parse with false.
                if (
                    !DataFormatProcessor.GetStringPair(strItemValue, '=', ref strName, ref strValue, true))
                {
                    return false;
                }
                // The number side must parse as int, so "0=No" gives iValue 0 and strValue "No",
                // while "x=No" fails the whole parse.
                if (!int.TryParse(strName, out iValue))
                {
                    return false;
                }
                // Both indexers overwrite, so a duplicate resolves to the later pair: "0=A;0=B"
                // makes ValueToName(0) return "B", while NameToValue("A") still yields 0.
                m_dic_NameValue[strValue] = iValue;
                m_dic_ValueName[iValue] = strValue;

            }
            return true;
        }
        #endregion

        #region 映射方法

        /// <summary>
        /// 字符串-->数值
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool NameToValue(string valueName, ref int val)
        {
            // The match is exact and case-sensitive because the map uses the default string
            // comparer. On a miss, val keeps whatever the caller passed in, and a null valueName
            // makes ContainsKey throw ArgumentNullException.
            if (!this.m_dic_NameValue.ContainsKey(valueName))
            {
                return false;
            }

            val = this.m_dic_NameValue[valueName];

            return true;
        }


        /// <summary>
        /// 数值-->字符串
        /// </summary>
        /// <param name="val"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        public bool ValueToName(int val, ref string valueName)
        {
            // On a miss, valueName stays as the caller set it. In a DayOfWeek set only the single
            // weights 1 to 64 are found, not their sums.
            if (!this.m_dic_ValueName.ContainsKey(val))
            {
                return false;
            }

            valueName = this.m_dic_ValueName[val];

            return true;
        }


        #endregion

        #region 安全变量

        /// <summary>
        /// Filled by Parse. This map is keyed by name text, such as "Yes" to 1, and m_dic_ValueName
        /// below is its reverse, 1 to "Yes".
        /// </summary>
        Dictionary<string, int> m_dic_NameValue = new Dictionary<string, int>();
        Dictionary<int, string> m_dic_ValueName = new Dictionary<int, string>();

        #endregion
    }
    #endregion

    #region DI项基础类
    /// <summary>
    /// One sub-field inside a DI. It is placed by ItemIndex, start byte and start bit, and names
    /// its encoding and enum both as numeric IDs and as object references.
    /// </summary>
    public class DIItemBase
    {
        #region 成员变量
        public string DI;
        public int ItemIndex = 0;
        public int EncodingFormatID = 0;
        public int EnumTypeID = 0;
        public int StartIndex_Byte = 0;
        public int StartIndex_Bit = 0;
        /// <summary>
        /// These references start null and are set apart from EncodingFormatID and EnumTypeID, so
        /// code reading them has to handle null.
        /// </summary>
        public DIEncodingFormat EncodingFormatItem = null;
        public DIEnumValue EnumValueItem = null;
        public string ItemName = string.Empty;
        #endregion
    }
    #endregion
}
