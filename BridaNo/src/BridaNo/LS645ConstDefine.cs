/*
 * Holds the number-precision settings for prices, counters, billing and pulses, and the fixed
 * layout values and control-code byte used by LS645 frames. DecimalParameter takes each precision
 * either as a rate (0.01) or as a count of decimal places (2) and fills in the other form through
 * GetPlacesByRate or GetRateByPlaces. It multiplies the price rate by the counter rate to get the
 * total rate, and CalculateMode then picks which rate billing uses. LS645ConstDefine gives the
 * byte offsets of a frame. LS645DataControlCode packs an operate mode, an error flag and a serial
 * number into one byte and unpacks them again.
 */
using System;

namespace BridaNo
{
    #region 数据精度表接口
    /// <summary>
    /// 数据精度的表示方式，1如表，1为1，0.1为1，0.01为2；
    /// </summary>
    public class DecimalParameter
    {
        /// <summary>
        /// Takes every precision as a rate. PaidMode and MoneyUnit keep their default of 0, because
        /// only the seven-argument constructor sets them.
        /// </summary>
        public DecimalParameter(eCalculateMode calculatemode, double pricedecimal, double calculatedecimal, double pulsedecimal, bool dispK)
        {
            CalculateMode = calculatemode;
            PriceDecimalRate = pricedecimal;
            PriceDecimalPlaces = GetPlacesByRate(PriceDecimalRate);

            CalculateDecimalRate = calculatedecimal;
            CalculateDecimalPlaces = GetPlacesByRate(calculatedecimal);

            //计算出总的系数，实际所有数据显示、通讯都用该系数
            TotalDecimalRate = PriceDecimalRate * CalculateDecimalRate;
            // Example: price rate 0.1 times counter rate 0.01 gives 0.0010000000000000002 in
            // double arithmetic. That is above 0.0009 and below 0.009, so GetPlacesByRate returns
            // 3.
            TotalDecimalPlaces = GetPlacesByRate(TotalDecimalRate);

            PulseDecimalRate = pulsedecimal;
            PulseDecimalPlaces = GetPlacesByRate(pulsedecimal);

            //按照计算模式，得到计算后的数据精度
            if (calculatemode == eCalculateMode.ByCurrency)
            {
                // In ByCurrency mode billing takes the combined price-times-counter precision. In
                // every other mode it takes the counter precision alone.
                BillingDecimalPlaces = TotalDecimalPlaces;
                BillingDecimalRate = TotalDecimalRate;
            }
            else
            {
                BillingDecimalPlaces = CalculateDecimalPlaces;
                BillingDecimalRate = CalculateDecimalRate;
            }

            DisplaySign_K = dispK;
        }


        /// <summary>
        /// Same steps as the five-argument rate constructor, and it also sets PaidMode and
        /// MoneyUnit.
        /// </summary>
        public DecimalParameter(eCalculateMode calculatemode, double pricedecimal, double calculatedecimal, double pulsedecimal, bool dispK, int paidmode, int moneyunit)
        {
            CalculateMode = calculatemode;
            PriceDecimalRate = pricedecimal;
            PriceDecimalPlaces = GetPlacesByRate(PriceDecimalRate);

            CalculateDecimalRate = calculatedecimal;
            CalculateDecimalPlaces = GetPlacesByRate(calculatedecimal);

            //计算出总的系数，实际所有数据显示、通讯都用该系数
            TotalDecimalRate = PriceDecimalRate * CalculateDecimalRate;
            TotalDecimalPlaces = GetPlacesByRate(TotalDecimalRate);

            PulseDecimalRate = pulsedecimal;
            PulseDecimalPlaces = GetPlacesByRate(pulsedecimal);

            //按照计算模式，得到计算后的数据精度
            if (calculatemode == eCalculateMode.ByCurrency)
            {
                BillingDecimalPlaces = TotalDecimalPlaces;
                BillingDecimalRate = TotalDecimalRate;
            }
            else
            {
                BillingDecimalPlaces = CalculateDecimalPlaces;
                BillingDecimalRate = CalculateDecimalRate;
            }

            DisplaySign_K = dispK;

            PaidMode = paidmode;
            MoneyUnit = moneyunit;
        }

        /// <summary>
        /// Takes every precision as a count of decimal places. GetRateByPlaces only knows 0 to 3
        /// places, so a count of 4 or more becomes rate 1, which is 0 places. The total is still
        /// worked out from the rates: 2 and 2 places give 0.0001, which is 4 places.
        /// </summary>
        public DecimalParameter(eCalculateMode calculatemode, int pricedecimalplace, int calculatedecimalplace, int pulsedecimalplace, bool dispK)
        {
            CalculateMode = calculatemode;
            PriceDecimalPlaces = pricedecimalplace;
            PriceDecimalRate = GetRateByPlaces(PriceDecimalPlaces);

            CalculateDecimalPlaces = calculatedecimalplace;
            CalculateDecimalRate = GetRateByPlaces(CalculateDecimalPlaces);

            //计算出总的系数，实际所有数据显示、通讯都用该系数
            TotalDecimalRate = PriceDecimalRate * CalculateDecimalRate;
            TotalDecimalPlaces = GetPlacesByRate(TotalDecimalRate);

            PulseDecimalPlaces = pulsedecimalplace;
            PulseDecimalRate = GetRateByPlaces(pulsedecimalplace);

            //按照计算模式，得到计算后的数据精度
            if (calculatemode == eCalculateMode.ByCurrency)
            {
                BillingDecimalPlaces = TotalDecimalPlaces;
                BillingDecimalRate = TotalDecimalRate;
            }
            else
            {
                BillingDecimalPlaces = CalculateDecimalPlaces;
                BillingDecimalRate = CalculateDecimalRate;
            }

            DisplaySign_K = dispK;
        }

        /// <summary>
        /// Copy constructor. It copies every stored value, PaidMode and MoneyUnit included, and
        /// recomputes nothing.
        /// </summary>
        public DecimalParameter(DecimalParameter src)
        {
            CopyFrom(src);
        }

        /// <summary>
        /// Copies the stored values as they are, so the source's derived places and billing choice
        /// carry over even if they no longer match its rates.
        /// </summary>
        public void CopyFrom(DecimalParameter src)
        {
            CalculateMode = src.CalculateMode;
            PriceDecimalRate = src.PriceDecimalRate;
            PriceDecimalPlaces = src.PriceDecimalPlaces;

            CalculateDecimalRate = src.CalculateDecimalRate;
            CalculateDecimalPlaces = src.CalculateDecimalPlaces;

            TotalDecimalRate = src.TotalDecimalRate;
            TotalDecimalPlaces = src.TotalDecimalPlaces;

            BillingDecimalRate = src.BillingDecimalRate;
            BillingDecimalPlaces = src.BillingDecimalPlaces;

            PulseDecimalRate = src.PulseDecimalRate;
            PulseDecimalPlaces = src.PulseDecimalPlaces;

            DisplaySign_K = src.DisplaySign_K;

            PaidMode = src.PaidMode;
            MoneyUnit = src.MoneyUnit;
        }

        /// <summary>
        /// The thresholds sit just under each power of ten, so a rate that floating-point error has
        /// left slightly off still maps to the right place count. Example: 0.01 fails the tests
        /// against 0.9 and 0.09 but passes the test against 0.009, giving 2.
        /// </summary>
        public static int GetPlacesByRate(double rate)
        {
            // Any rate above 0.9, including 10 or 1000, counts as 0 decimal places.
            if (rate > 0.9)
            {
                return 0;
            }
            if (rate > 0.09)
            {
                return 1;
            }

            if (rate > 0.009)
            {
                return 2;
            }

            if (rate > 0.0009)
            {
                return 3;
            }

            // This covers rates from just above 0.00009 up to 0.0009, for example 0.0001, which
            // gives 4.
            if (rate > (0.0009 / 10))
            {
                return 4;
            }

            if (rate > (0.0009 / 100))
            {
                return 5;
            }

            // Zero, negative values and rates at or below 0.0000009 all fall through to 0 places,
            // the same answer as rate 1.
            return 0;
        }

        /// <summary>
        /// The inverse of GetPlacesByRate only for 0 to 3 places. Places 4 and 5, which
        /// GetPlacesByRate can return, do not map back.
        /// </summary>
        public static double GetRateByPlaces(int places)
        {
            switch (places)
            {
                case 0: return 1;
                case 1: return 0.1;
                case 2: return 0.01;
                case 3: return 0.001;
                default: return 1;
            }
        }

        /// <summary>
        /// Turns an eRateType into its multiplier. Multipliers above 1 are allowed here; an unknown
        /// value gives 1.
        /// </summary>
        public static double GetRateByteRateType(eRateType ratetype)
        {
            switch (ratetype)
            {
                case eRateType.Rate_0_001: return 0.001;
                case eRateType.Rate_0_01: return 0.01;
                case eRateType.Rate_0_1: return 0.1;
                case eRateType.Rate_1: return 1.0;
                case eRateType.Rate_10: return 10.0;
                case eRateType.Rate_100: return 100.0;
                case eRateType.Rate_1000: return 1000.0;

                default: return 1;
            }
        }

        /// <summary>
        /// Place counts exist only for the fractional rate types. Rate_1, Rate_10, Rate_100,
        /// Rate_1000 and unknown values all give 0 places.
        /// </summary>
        public static int GetDecimalByRateType(eRateType ratetype)
        {
            switch (ratetype)
            {
                case eRateType.Rate_0_001: return 3;
                case eRateType.Rate_0_01: return 2;
                case eRateType.Rate_0_1: return 1;

                default: return 0;
            }
        }

        public eCalculateMode CalculateMode
        {
            get;
            private set;
        }

        /// <summary>
        /// 单价精度，默认为1
        /// </summary>
        public double PriceDecimalRate
        {
            get;
            private set;
        }

        public int PriceDecimalPlaces
        {
            get;
            private set;
        }

        /// <summary>
        /// 计度器各项精度
        /// </summary>
        public double CalculateDecimalRate
        {
            get;
            private set;
        }
        public int CalculateDecimalPlaces
        {
            get;
            private set;
        }

        /// <summary>
        /// 总的精度系数，为单价精度*计度器精度,与计算模式无关
        /// </summary>
        public double TotalDecimalRate
        {
            get;
            private set;
        }

        public int TotalDecimalPlaces
        {
            get;
            private set;
        }

        /// <summary>
        /// 计费精度系数，为跟据计算模式决定后的精度
        /// </summary>
        public double BillingDecimalRate
        {
            get;
            private set;
        }

        public int BillingDecimalPlaces
        {
            get;
            private set;
        }

        public double PulseDecimalRate
        {
            get;
            private set;
        }

        public int PulseDecimalPlaces
        {
            get;
            private set;
        }

        public bool DisplaySign_K
        {
            get;
            private set;
        }

        /// <summary>
        /// 付费方式01表示按电量预付，02表示按金额预付
        /// </summary>
        public int PaidMode
        {
            get;
            private set;
        }

        /// <summary>
        /// 货币代码，为货币数据标志中的第1，2字节
        /// </summary>
        public int MoneyUnit
        {
            get;
            private set;
        }


        /// <summary>
        /// Formats a value as fixed-point text using the current culture's decimal separator.
        /// Example: (3.14159, 0) gives "3.14" and (1.5, 3) gives "1.500".
        /// </summary>
        public static string GetString(double val, int decimalplaces)
        {
            // A place count of 0 or a negative one is replaced by 2, so whole numbers are still
            // shown with two decimals.
            int iplace = decimalplaces < 1 ? 2 : decimalplaces;
            string placetemp = "F" + iplace.ToString();
            string retstring = val.ToString(placetemp);

            return retstring;
        }
    }
    #endregion


    #region 07645表，系统常量
    /// <summary>
    /// 完整的表地址与通配符地址均为12字节，因此所有地址数组均为12字节
    /// </summary>
    public class LS645ConstDefine
    {
        /// <summary>
        /// Key names for the fields of a data-item description, one key for each attribute.
        /// </summary>
        public const string Title_DI = "DI";
        public const string Title_SchemeName = "SchemeName";
        public const string Title_ReadWriteMode = "ReadWriteMode";
        public const string Title_DataLength = "DataLength";
        public const string Title_ItemCount = "ItemCount";
        public const string Title_ItemIndex = "ItemIndex";
        public const string Title_ItemName = "ItemName";
        public const string Title_EncodingFormat = "EncodingFormat";
        public const string Title_ValueType = "ValueType";
        public const string Title_StartIndex_Byte = "StartIndexInBytes";
        public const string Title_StartIndex_Bit = "StartIndexInBits";

        public const int Const_AddressLength = 12;
        /// <summary>
        /// This array has Const_MeterAddressByteLen bytes, while Const_BroadCastAddress gives an
        /// address as Const_MeterAddressChars characters.
        /// </summary>
        public static byte[] Const_MeterAddress = new byte[] { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA };

        public const byte Const_FrameHead = 0x68;
        public const byte Const_FrameTail = 0x16;

        public const int Const_MinFrameLen = 15;
        /// <summary>
        /// 13 is the 11 bytes that come before Const_ByteIndex_DataArea plus two further bytes.
        /// </summary>
        public const int Const_MinFrameLenWithoutData = 13;

        public const int Const_MeterAddressByteLen = 6;
        public const int Const_MeterAddressChars = 12;

        /// <summary>
        /// The frame has two head bytes, at offsets 0 and 7, with the 6-byte address between them
        /// at offsets 1 to 6.
        /// </summary>
        public const int Const_ByteIndex_Head1 = 0;
        public const int Const_ByteIndex_Head2 = 7;

        public const int Const_ByteIndex_Address = 1;

        /// <summary>
        /// After the second head byte come the data length, then the two control bytes, then the
        /// data area from offset 11.
        /// </summary>
        public const int Const_ByteIndex_DataLen = 8;
        public const int Const_ByteIndex_TransControl = 9;
        public const int Const_ByteIndex_DataControl = 10;
        public const int Const_ByteIndex_DataArea = 11;

        public const string Const_BroadCastAddress = "AAAAAAAAAAAA";
        public const char Const_SpacerInDIItem = ';';

        public const int Const_MaxDataareaLen = 41;
        /// <summary>
        /// Size of the data block written in one frame. It is kept separate from the data-area
        /// limit, Const_MaxDataareaLen.
        /// </summary>
        public const int Const_OneFrameWriteBlockLen = 32;

        public const int Const_DIBytes = 4;
        public const int Const_DIChars = 8;

        public const int Const_SetDataKeyBytes = 8;
        public const int Const_SetDataKeyChars = 16;

        public const string DefaultSetDataKey = "0ABC12DEF3456789";


        public const int Const_TokenLength = 20;

        public const int Const_SummerTimeYearCount = 10;

        public const int Const_HolidayYearCount = 10;
        /// <summary>
        /// 480 is 10 years times 48 bytes per year, and 48 is 12 months times 4 bytes.
        /// </summary>
        public const int Const_HolidayBytes_10Year = 480;
        public const int Const_HolidayBytes_1Year = 48;
        public const int Const_HolidayBytes_1Month = 4;
        public const int Const_DateRangeLen_10Year = 40;
        public const int Const_DaysInMonth = 32;
        /// <summary>
        /// 384 is 12 months times 32 day slots, so every month gets the same fixed size whatever
        /// its real length.
        /// </summary>
        public const int Const_DaysIn1Year = 384;
    }
    #endregion


    #region 控制码


    /// <summary>
    /// 数据控制码，编辑而成的字节
    /// </summary>
    public class LS645DataControlCode : ControlCodeBase
    {
        /// <summary>
        /// Build and Parse use only the low four bits of this value.
        /// </summary>
        public eLS645OperateMode OperateMode;
        public bool HasError;
        /// <summary>
        /// Only the low three bits go into the control byte, so the serial number wraps every 8
        /// frames.
        /// </summary>
        public int FrameSerialNo;

        /// <summary>
        /// A null source leaves this object unchanged rather than clearing it.
        /// </summary>
        public void CopyFrom(LS645DataControlCode src)
        {
            if (src == null)
            {
                return;
            }

            OperateMode = src.OperateMode;
            HasError = src.HasError;
            FrameSerialNo = src.FrameSerialNo;
        }

        /// <summary>
        /// Layout of the byte: operate mode in bits 0 to 3, error flag in bit 4, serial number in
        /// bits 5 to 7.
        /// </summary>
        public override byte Build()
        {
            byte ctrlcode = (byte)OperateMode;

            DataFormatProcessor.SetBitValue(4, HasError, ref ctrlcode);
            byte serino = (byte)FrameSerialNo;
            // The serial number is added to the byte, not OR'ed in. Example: FrameSerialNo 9
            // becomes 9 & 7 = 1, which adds 0x20.
            ctrlcode =(byte) (ctrlcode + ((serino & 7) << 5));

            return ctrlcode;
        }

        public override bool Parse(byte ctrlcode)
        {
            // Only the low nibble is read, so the operate mode cannot pick up the error bit or the
            // serial bits.
            OperateMode = (eLS645OperateMode)(ctrlcode & 0x0F);
            HasError = DataFormatProcessor.GetBitValue(ctrlcode, 4);
            FrameSerialNo = (ctrlcode >> 5) & 7;

            // Every byte value is accepted, so this never returns false.
            return true;
        }
    }

    #endregion
}
