namespace Prirovio.DCRF
{
    using Prirovio.CardManager.Core.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;


    public class BaseReader
    {
        public int _interfaceIndex = 0;

        public WaterCardType waterCardType = WaterCardType.Water_EGRFID;

        public int cardType = 0;

        public ushort AreaNo;


        #region DCRF32
        [DllImport("D8Reader")]
        public static extern int ReadCardSN(byte aReaderType, ref UInt32 aCardSN);

        [DllImport("D8Reader")]
        public static extern IntPtr ReadBuffer(byte aReaderType, int aIndex, int aCount, ref int result);

        [DllImport("D8Reader")]
        public static extern int WriteBuffer(byte aReaderType, int aIndex, int aCount, IntPtr aBuffer);


        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_init(int prot, uint baud);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_exit(int icdev);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern uint dc_card(int icdev, int mode, ref long snr);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_load_key(int icdev, int mode, int SecNr, ref byte[] NKey);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_authentication(int icdev, int mode, int SecNr);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_authentication_passaddr(int icdev, int mode, int _Addr, ref byte[] passbuff);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern uint dc_request(int icdev, int mode, ref int TagType);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern uint dc_select(int icdev, long Snr, ref byte[] Size);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_read(int icdev, int _Adr, [Out] byte[] Data);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_pro_command(int icdev, byte slen, byte[] sendbuffer, ref byte rlen, ref byte[] databuffer, byte timeout);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_pro_command(int icdev, byte slen, byte[] sendbuff, ref byte rlen, [Out] byte[] recvbuff, byte timeout);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_beep(int icdev, UInt16 misc);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_pro_command_hex(int icdev, int slen, byte[] sendbuffer, ref int rlen, ref byte[] databuffer, int timeout);


        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern int dc_pro_commandsource(int icdev, int slen, byte[] sendbuffer, ref int rlen, ref byte[] databuffer, int timeout);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_config_card(int icdev, byte cardType);
        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_pro_reset(int icdev, ref byte rlen, [Out] byte[] recvbuff);
        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_reset(int icdev, UInt32 sec);

        [DllImport("DCRF32", CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 dc_card_double_hex(int icdev, byte model, [Out] char[] snr);
        #endregion
        #region SWMultiMifareEGYWMCardTran
        [DllImport("SWMultiMifareEGYWMCardTran", EntryPoint = "GetCardType", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetCardTypeCardTran(UInt32 aCardSN, IntPtr aBuffer, ref int aCardType);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetUserCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, bool aOpenCardFlag, bool aLostCardFlag, bool aBitHoliday, bool aBitOverdraftThreshold, bool aBitRemainWaring, bool aBitStepPar, bool aBitWorkTime, bool aBitWeekEndFri, bool aBitWeekEndSat, bool aBitConsumerType, UInt16 aConsumerType, UInt16 aBuyTimes, UInt16 aWorkTimeStartHour, UInt16 aWorkTimeStartMin, UInt16 aWorkTimeEndHour, UInt16 aWorkTimeEndMin, UInt16 aChargeMode, UInt32 aConsumerID, Double aMainCredit, Double aLastCredit, Double aRemainWaring, Double aOverdraftThreshold, Double aFixFee, DateTime aCreditDate, Double aVaraibleFee0, Double aVaraibleFee1, Double aVaraibleFee2, Double aVaraibleFee3, Double aVaraibleFee4, Double aVaraibleFee5, Double aVaraibleFee6, Double aVaraibleFee7, Double aVaraibleFee8, Double aPrice0, Double aPrice1, Double aPrice2, Double aPrice3, Double aPrice4, Double aPrice5, Double aPrice6, Double aPrice7, Double aPrice8, Double aLevel0, Double aLevel1, Double aLevel2, Double aLevel3, Double aLevel4, Double aLevel5, Double aLevel6, Double aLevel7, UInt16 aHolidayStartMonth0, UInt16 aHolidayStartMonth1, UInt16 aHolidayStartMonth2, UInt16 aHolidayStartMonth3, UInt16 aHolidayStartMonth4, UInt16 aHolidayStartMonth5, UInt16 aHolidayStartMonth6, UInt16 aHolidayStartMonth7, UInt16 aHolidayStartMonth8, UInt16 aHolidayStartMonth9, UInt16 aHolidayStartMonth10, UInt16 aHolidayStartMonth11, UInt16 aHolidayStartMonth12, UInt16 aHolidayStartMonth13, UInt16 aHolidayStartMonth14, UInt16 aHolidayStartMonth15, UInt16 aHolidayStartMonth16, UInt16 aHolidayStartMonth17, UInt16 aHolidayStartMonth18, UInt16 aHolidayStartMonth19, UInt16 aHolidayStartMonth20, UInt16 aHolidayStartMonth21, UInt16 aHolidayStartMonth22, UInt16 aHolidayStartMonth23, UInt16 aHolidayStartMonth24, UInt16 aHolidayStartDay0, UInt16 aHolidayStartDay1, UInt16 aHolidayStartDay2, UInt16 aHolidayStartDay3, UInt16 aHolidayStartDay4, UInt16 aHolidayStartDay5, UInt16 aHolidayStartDay6, UInt16 aHolidayStartDay7, UInt16 aHolidayStartDay8, UInt16 aHolidayStartDay9, UInt16 aHolidayStartDay10, UInt16 aHolidayStartDay11, UInt16 aHolidayStartDay12, UInt16 aHolidayStartDay13, UInt16 aHolidayStartDay14, UInt16 aHolidayStartDay15, UInt16 aHolidayStartDay16, UInt16 aHolidayStartDay17, UInt16 aHolidayStartDay18, UInt16 aHolidayStartDay19, UInt16 aHolidayStartDay20, UInt16 aHolidayStartDay21, UInt16 aHolidayStartDay22, UInt16 aHolidayStartDay23, UInt16 aHolidayStartDay24, UInt16 aHolidayEndDay0, UInt16 aHolidayEndDay1, UInt16 aHolidayEndDay2, UInt16 aHolidayEndDay3, UInt16 aHolidayEndDay4, UInt16 aHolidayEndDay5, UInt16 aHolidayEndDay6, UInt16 aHolidayEndDay7, UInt16 aHolidayEndDay8, UInt16 aHolidayEndDay9, UInt16 aHolidayEndDay10, UInt16 aHolidayEndDay11, UInt16 aHolidayEndDay12, UInt16 aHolidayEndDay13, UInt16 aHolidayEndDay14, UInt16 aHolidayEndDay15, UInt16 aHolidayEndDay16, UInt16 aHolidayEndDay17, UInt16 aHolidayEndDay18, UInt16 aHolidayEndDay19, UInt16 aHolidayEndDay20, UInt16 aHolidayEndDay21, UInt16 aHolidayEndDay22, UInt16 aHolidayEndDay23, UInt16 aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetUserCardData(UInt32 aCardSN, IntPtr aBuffer,
                    ref UInt16 aAreaNo, ref bool aOpenCardFlag, ref bool aLostCardFlag, ref bool aBitConsumerType, ref bool aBitHoliday, ref bool aBitOverdraftThreshold, ref bool aBitRemainWaring, ref bool aBitStepPar, ref bool aBitWorkTime, ref bool aBitWeekEndFri, ref bool aBitWeekEndSat, ref byte aConsumerType, ref byte aBuyTimes, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aChargeMode, ref UInt32 aConsumerID, ref Double aMainCredit, ref Double aLastCredit, ref Double aRemainWaring, ref Double aOverdraftThreshold, ref Double aFixFee, ref DateTime aCreditDate, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5, ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7, ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7, ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7, ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15, ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23, ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6, ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14, ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22, ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6, ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14, ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22, ref byte aHolidayEndDay23, ref byte aHolidayEndDay24, ref byte aBuyTimesMeter, ref Double aRemainCredit, ref Double aOverdraftCredit, ref Double aQuantityTotal, ref Double aQuantityTotalNeg, ref Double aConsumedCredit, ref Double aUsedMonthly, ref UInt16 aMeterState, ref byte aVersionSoft, ref byte aOpenBatteryTimes, ref byte aValveErrorTimes, ref byte aOpenCoverTimes, ref DateTime aOpenCoverDate, ref DateTime aSysTime, ref Double aMonthQuantity0, ref Double aMonthQuantity1, ref Double aMonthQuantity2, ref Double aMonthQuantity3, ref Double aMonthQuantity4, ref Double aMonthQuantity5, ref Double aMonthQuantity6, ref Double aMonthQuantity7, ref Double aMonthQuantity8, ref Double aMonthQuantity9, ref Double aMonthQuantity10, ref Double aMonthQuantity11);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetCheckCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetCheckHolCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount);


        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetClearCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID, DateTime aStartDate, DateTime aEndDate, bool aBitAreaNo, bool aBitBatEx, bool aBitHoliday, bool aBitMonthQuantity, bool aBitUsed, bool aBitWarning, bool aBitWorkTime, bool aBitStep);


        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetPrepayCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID, DateTime aStartDate, DateTime aEndDate, bool aFreeFlag, Double aCredit);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetReplaceCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetSetAreaNoCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, DateTime aStartDate, DateTime aEndDate);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetSettingCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID, DateTime aStartDate, DateTime aEndDate, DateTime aSysTime, bool aBitHoliday, bool aBitOverdraftThreshold, bool aBitRemainWaring, bool aBitStepPar, bool aBitSysTime, bool aBitWorkTime, bool aBitDisable, bool aBitWeekEndFri, bool aBitWeekEndSat, bool aBitConsumerType, byte aConsumerType, byte aWorkTimeStartHour, byte aWorkTimeStartMin, byte aWorkTimeEndHour, byte aWorkTimeEndMin, byte aChargeMode, Double aRemainWaring, Double aOverdraftThreshold, Double aFixFee, Double aVaraibleFee0, Double aVaraibleFee1, Double aVaraibleFee2, Double aVaraibleFee3, Double aVaraibleFee4, Double aVaraibleFee5, Double aVaraibleFee6, Double aVaraibleFee7, Double aVaraibleFee8, Double aPrice0, Double aPrice1, Double aPrice2, Double aPrice3, Double aPrice4, Double aPrice5, Double aPrice6, Double aPrice7, Double aPrice8, Double aLevel0, Double aLevel1, Double aLevel2, Double aLevel3, Double aLevel4, Double aLevel5, Double aLevel6, Double aLevel7, byte aHolidayStartMonth0, byte aHolidayStartMonth1, byte aHolidayStartMonth2, byte aHolidayStartMonth3, byte aHolidayStartMonth4, byte aHolidayStartMonth5, byte aHolidayStartMonth6, byte aHolidayStartMonth7, byte aHolidayStartMonth8, byte aHolidayStartMonth9, byte aHolidayStartMonth10, byte aHolidayStartMonth11, byte aHolidayStartMonth12, byte aHolidayStartMonth13, byte aHolidayStartMonth14, byte aHolidayStartMonth15, byte aHolidayStartMonth16, byte aHolidayStartMonth17, byte aHolidayStartMonth18, byte aHolidayStartMonth19, byte aHolidayStartMonth20, byte aHolidayStartMonth21, byte aHolidayStartMonth22, byte aHolidayStartMonth23, byte aHolidayStartMonth24, byte aHolidayStartDay0, byte aHolidayStartDay1, byte aHolidayStartDay2, byte aHolidayStartDay3, byte aHolidayStartDay4, byte aHolidayStartDay5, byte aHolidayStartDay6, byte aHolidayStartDay7, byte aHolidayStartDay8, byte aHolidayStartDay9, byte aHolidayStartDay10, byte aHolidayStartDay11, byte aHolidayStartDay12, byte aHolidayStartDay13, byte aHolidayStartDay14, byte aHolidayStartDay15, byte aHolidayStartDay16, byte aHolidayStartDay17, byte aHolidayStartDay18, byte aHolidayStartDay19, byte aHolidayStartDay20, byte aHolidayStartDay21, byte aHolidayStartDay22, byte aHolidayStartDay23, byte aHolidayStartDay24, byte aHolidayEndDay0, byte aHolidayEndDay1, byte aHolidayEndDay2, byte aHolidayEndDay3, byte aHolidayEndDay4, byte aHolidayEndDay5, byte aHolidayEndDay6, byte aHolidayEndDay7, byte aHolidayEndDay8, byte aHolidayEndDay9, byte aHolidayEndDay10, byte aHolidayEndDay11, byte aHolidayEndDay12, byte aHolidayEndDay13, byte aHolidayEndDay14, byte aHolidayEndDay15, byte aHolidayEndDay16, byte aHolidayEndDay17, byte aHolidayEndDay18, byte aHolidayEndDay19, byte aHolidayEndDay20, byte aHolidayEndDay21, byte aHolidayEndDay22, byte aHolidayEndDay23, byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTran", SetLastError = true)]
        public static extern IntPtr GetUnlockCardBuffer(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID, DateTime aStartDate, DateTime aEndDate, bool aBitBat, bool aBitCover, bool aBitDiscard, bool aBitMegnatic, bool aBitValve);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetCheckCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt32 aConsumerID, ref byte aConsumerType, ref byte aBuyTimes, ref Double aOverdraftThreshold, ref Double aRemainWaring, ref Double aConsumedCredit, ref Double aConsumedCreditMothly,
                                ref Double aOverdraftCredit, ref Double aRemainCredit, ref Double aQuantityTotal, ref Double aQuantityTotalNeg, ref Double aThisMonthAmount,
                                ref Double aThisMonthQuantity, ref Double aMonthQuantity0, ref Double aMonthQuantity1, ref Double aMonthQuantity2, ref Double aMonthQuantity3, ref Double aMonthQuantity4, ref Double aMonthQuantity5,
                                ref Double aMonthQuantity6, ref Double aMonthQuantity7, ref Double aMonthQuantity8, ref Double aMonthQuantity9, ref Double aMonthQuantity10, ref Double aMonthQuantity11, ref UInt16 aMeterState, ref bool aBitWeekEndFri,
                                ref bool aBitWeekEndSat, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aBatErrorTimes, ref byte aMegnaticTimes, ref byte aValveErrorTimes,
                                ref byte aOpenCoverTimes, ref DateTime aOpenCoverDate, ref DateTime aSysTime);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetCheckHolCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref byte aChargeMode, ref Double aFixFee, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5,
                                ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7,
                                ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7,
                                ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7,
                                ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15,
                                ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23,
                                ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6,
                                ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14,
                                ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22,
                                ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6,
                                ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14,
                                ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22,
                                ref byte aHolidayEndDay23, ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetClearCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref bool aBitAreaNo,
                                ref bool aBitBatEx, ref bool aBitHoliday, ref bool aBitMonthQuantity, ref bool aBitUsed, ref bool aBitWarning, ref bool aBitWorkTime, ref bool aBitStep);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetSetAreaNoCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref DateTime aStartDate, ref DateTime aEndDate);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetSettingCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref DateTime aSysTime,
                                ref bool aBitConsumerType, ref bool aBitHoliday, ref bool aBitOverdraftThreshold, ref bool aBitRemainWaring, ref bool aBitStepPar, ref bool aBitSysTime,
                                ref bool aBitWorkTime, ref bool aBitDisable, ref bool aBitWeekEndFri, ref bool aBitWeekEndSat, ref byte aConsumerType, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aChargeMode,
                                ref Double aRemainWaring, ref Double aOverdraftThreshold, ref Double aFixFee, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5,
                                ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7,
                                ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7,
                                ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7,
                                ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15,
                                ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23,
                                ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6,
                                ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14,
                                ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22,
                                ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6,
                                ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14,
                                ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22,
                                ref byte aHolidayEndDay23, ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTran", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int GetUnlockCardData(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref bool aBitBat,
                                ref bool aBitCover, ref bool aBitDiscard, ref bool aBitMegnatic, ref bool aBitValve);
        #endregion
        #region SWMultiMifareEGYWMCardTranV8
        /// <summary>
        /// 卡类型判断
        /// </summary>
        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetCardType", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetCardTypeCardTranV8(UInt32 aCardSN, IntPtr aBuffer, ref int aCardType);


        /// <summary>
        /// 获取用户卡buffer
        /// </summary>
        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetUserCardBuffer", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr GetUserCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, bool aOpenCardFlag, bool aLostCardFlag, bool aBitHoliday,
            bool aBitOverdraftThreshold, bool aBitRemainWaring, bool aBitStepPar, bool aBitWorkTime, bool aBitWeekEndFri, bool aBitWeekEndSat,
            bool aBitConsumerType, UInt16 aConsumerType, UInt16 aBuyTimes, UInt16 aWorkTimeStartHour, UInt16 aWorkTimeStartMin,
            UInt16 aWorkTimeEndHour, UInt16 aWorkTimeEndMin, UInt16 aChargeMode, UInt32 aConsumerID, Double aMainCredit, Double aLastCredit, Double aRemainWaring,
            Double aOverdraftThreshold, Double aFixFee, DateTime aCreditDate, Double aVaraibleFee0, Double aVaraibleFee1, Double aVaraibleFee2, Double aVaraibleFee3,
            Double aVaraibleFee4, Double aVaraibleFee5, Double aVaraibleFee6, Double aVaraibleFee7, Double aVaraibleFee8, Double aPrice0, Double aPrice1, Double aPrice2, Double aPrice3,
            Double aPrice4, Double aPrice5, Double aPrice6, Double aPrice7, Double aPrice8, Double aLevel0, Double aLevel1, Double aLevel2, Double aLevel3, Double aLevel4,
            Double aLevel5, Double aLevel6, Double aLevel7, UInt16 aHolidayStartMonth0, UInt16 aHolidayStartMonth1, UInt16 aHolidayStartMonth2, UInt16 aHolidayStartMonth3,
            UInt16 aHolidayStartMonth4, UInt16 aHolidayStartMonth5, UInt16 aHolidayStartMonth6, UInt16 aHolidayStartMonth7, UInt16 aHolidayStartMonth8, UInt16 aHolidayStartMonth9, UInt16 aHolidayStartMonth10,
            UInt16 aHolidayStartMonth11, UInt16 aHolidayStartMonth12, UInt16 aHolidayStartMonth13, UInt16 aHolidayStartMonth14, UInt16 aHolidayStartMonth15, UInt16 aHolidayStartMonth16,
            UInt16 aHolidayStartMonth17, UInt16 aHolidayStartMonth18, UInt16 aHolidayStartMonth19, UInt16 aHolidayStartMonth20, UInt16 aHolidayStartMonth21, UInt16 aHolidayStartMonth22,
            UInt16 aHolidayStartMonth23, UInt16 aHolidayStartMonth24, UInt16 aHolidayStartDay0, UInt16 aHolidayStartDay1, UInt16 aHolidayStartDay2, UInt16 aHolidayStartDay3,
            UInt16 aHolidayStartDay4, UInt16 aHolidayStartDay5, UInt16 aHolidayStartDay6, UInt16 aHolidayStartDay7, UInt16 aHolidayStartDay8, UInt16 aHolidayStartDay9,
            UInt16 aHolidayStartDay10, UInt16 aHolidayStartDay11, UInt16 aHolidayStartDay12, UInt16 aHolidayStartDay13, UInt16 aHolidayStartDay14, UInt16 aHolidayStartDay15,
            UInt16 aHolidayStartDay16, UInt16 aHolidayStartDay17, UInt16 aHolidayStartDay18, UInt16 aHolidayStartDay19, UInt16 aHolidayStartDay20, UInt16 aHolidayStartDay21,
            UInt16 aHolidayStartDay22, UInt16 aHolidayStartDay23, UInt16 aHolidayStartDay24, UInt16 aHolidayEndDay0, UInt16 aHolidayEndDay1, UInt16 aHolidayEndDay2, UInt16 aHolidayEndDay3,
            UInt16 aHolidayEndDay4, UInt16 aHolidayEndDay5, UInt16 aHolidayEndDay6, UInt16 aHolidayEndDay7, UInt16 aHolidayEndDay8, UInt16 aHolidayEndDay9, UInt16 aHolidayEndDay10,
            UInt16 aHolidayEndDay11, UInt16 aHolidayEndDay12, UInt16 aHolidayEndDay13, UInt16 aHolidayEndDay14, UInt16 aHolidayEndDay15, UInt16 aHolidayEndDay16,
            UInt16 aHolidayEndDay17, UInt16 aHolidayEndDay18, UInt16 aHolidayEndDay19, UInt16 aHolidayEndDay20, UInt16 aHolidayEndDay21, UInt16 aHolidayEndDay22,
            UInt16 aHolidayEndDay23, UInt16 aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetUserCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetUserCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref bool aOpenCardFlag, ref bool aLostCardFlag, ref bool aBitConsumerType, ref bool aBitHoliday, ref bool aBitOverdraftThreshold, ref bool aBitRemainWaring,
                                ref bool aBitStepPar, ref bool aBitWorkTime, ref bool aBitWeekEndFri, ref bool aBitWeekEndSat, ref byte aConsumerType, ref byte aBuyTimes, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin,
                                ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aChargeMode, ref UInt32 aConsumerID, ref Double aMainCredit, ref Double aLastCredit, ref Double aRemainWaring, ref Double aOverdraftThreshold,
                                ref Double aFixFee, ref DateTime aCreditDate, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5,
                                ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6,
                                ref Double aPrice7, ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7,
                                ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6,
                                ref byte aHolidayStartMonth7, ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13,
                                ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15, ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20,
                                ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23, ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2,
                                ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6, ref byte aHolidayStartDay7, ref byte aHolidayStartDay8,
                                ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14,
                                ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20,
                                ref byte aHolidayStartDay21, ref byte aHolidayStartDay22, ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2,
                                ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6, ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9,
                                ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14, ref byte aHolidayEndDay15, ref byte aHolidayEndDay16,
                                ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22, ref byte aHolidayEndDay23,
                                ref byte aHolidayEndDay24, ref byte aBuyTimesMeter, ref Double aRemainCredit, ref Double aOverdraftCredit, ref Double aQuantityTotal, ref Double aQuantityTotalNeg, ref Double aConsumedCredit, ref Double aUsedMonthly,
                                ref UInt16 aMeterState, ref byte aVersionSoft, ref byte aOpenBatteryTimes, ref byte aValveErrorTimes, ref byte aOpenCoverTimes, ref DateTime aOpenCoverDate, ref DateTime aSysTime,
                                ref Double aMonthQuantity0, ref Double aMonthQuantity1, ref Double aMonthQuantity2, ref Double aMonthQuantity3, ref Double aMonthQuantity4, ref Double aMonthQuantity5, ref Double aMonthQuantity6, ref Double aMonthQuantity7,
                                ref Double aMonthQuantity8, ref Double aMonthQuantity9, ref Double aMonthQuantity10, ref Double aMonthQuantity11);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetCheckCardBuffer", SetLastError = true)]
        public static extern IntPtr GetCheckCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount);
        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetCheckHolCardBuffer", SetLastError = true)]
        public static extern IntPtr GetCheckHolCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount);

        /// <summary>
        /// 创建清除卡
        /// </summary>
        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetClearCardBuffer", SetLastError = true)]
        public static extern IntPtr GetClearCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID,
            DateTime aStartDate, DateTime aEndDate, bool aBitAreaNo, bool aBitBatEx, bool aBitHoliday, bool aBitMonthQuantity, bool aBitUsed, bool aBitWarning, bool aBitWorkTime, bool aBitStep);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetPrepayCardBuffer", SetLastError = true)]
        public static extern IntPtr GetPrepayCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID,
            DateTime aStartDate, DateTime aEndDate, bool aFreeFlag, Double aCredit);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetReplaceCardBuffer", SetLastError = true)]
        public static extern IntPtr GetReplaceCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetSetAreaNoCardBuffer", SetLastError = true)]
        public static extern IntPtr GetSetAreaNoCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, DateTime aStartDate, DateTime aEndDate);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetSettingCardBuffer", SetLastError = true)]
        public static extern IntPtr GetSettingCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID,
            DateTime aStartDate, DateTime aEndDate, DateTime aSysTime, bool aBitHoliday, bool aBitOverdraftThreshold, bool aBitRemainWaring, bool aBitStepPar, bool aBitSysTime, bool aBitWorkTime, bool aBitDisable,
            bool aBitWeekEndFri, bool aBitWeekEndSat, bool aBitConsumerType, byte aConsumerType, byte aWorkTimeStartHour, byte aWorkTimeStartMin, byte aWorkTimeEndHour, byte aWorkTimeEndMin, byte aChargeMode,
            Double aRemainWaring, Double aOverdraftThreshold, Double aFixFee, Double aVaraibleFee0, Double aVaraibleFee1, Double aVaraibleFee2, Double aVaraibleFee3, Double aVaraibleFee4, Double aVaraibleFee5,
            Double aVaraibleFee6, Double aVaraibleFee7, Double aVaraibleFee8, Double aPrice0, Double aPrice1, Double aPrice2, Double aPrice3, Double aPrice4, Double aPrice5, Double aPrice6, Double aPrice7,
            Double aPrice8, Double aLevel0, Double aLevel1, Double aLevel2, Double aLevel3, Double aLevel4, Double aLevel5, Double aLevel6, Double aLevel7, byte aHolidayStartMonth0, byte aHolidayStartMonth1,
            byte aHolidayStartMonth2, byte aHolidayStartMonth3, byte aHolidayStartMonth4, byte aHolidayStartMonth5, byte aHolidayStartMonth6, byte aHolidayStartMonth7, byte aHolidayStartMonth8, byte aHolidayStartMonth9,
            byte aHolidayStartMonth10, byte aHolidayStartMonth11, byte aHolidayStartMonth12, byte aHolidayStartMonth13, byte aHolidayStartMonth14, byte aHolidayStartMonth15, byte aHolidayStartMonth16,
            byte aHolidayStartMonth17, byte aHolidayStartMonth18, byte aHolidayStartMonth19, byte aHolidayStartMonth20, byte aHolidayStartMonth21, byte aHolidayStartMonth22, byte aHolidayStartMonth23, byte aHolidayStartMonth24,
            byte aHolidayStartDay0, byte aHolidayStartDay1, byte aHolidayStartDay2, byte aHolidayStartDay3, byte aHolidayStartDay4, byte aHolidayStartDay5, byte aHolidayStartDay6, byte aHolidayStartDay7, byte aHolidayStartDay8,
            byte aHolidayStartDay9, byte aHolidayStartDay10, byte aHolidayStartDay11, byte aHolidayStartDay12, byte aHolidayStartDay13, byte aHolidayStartDay14, byte aHolidayStartDay15, byte aHolidayStartDay16,
            byte aHolidayStartDay17, byte aHolidayStartDay18, byte aHolidayStartDay19, byte aHolidayStartDay20, byte aHolidayStartDay21, byte aHolidayStartDay22, byte aHolidayStartDay23, byte aHolidayStartDay24,
            byte aHolidayEndDay0, byte aHolidayEndDay1, byte aHolidayEndDay2, byte aHolidayEndDay3, byte aHolidayEndDay4, byte aHolidayEndDay5, byte aHolidayEndDay6, byte aHolidayEndDay7, byte aHolidayEndDay8, byte aHolidayEndDay9, byte aHolidayEndDay10,
            byte aHolidayEndDay11, byte aHolidayEndDay12, byte aHolidayEndDay13, byte aHolidayEndDay14, byte aHolidayEndDay15, byte aHolidayEndDay16, byte aHolidayEndDay17, byte aHolidayEndDay18, byte aHolidayEndDay19,
            byte aHolidayEndDay20, byte aHolidayEndDay21, byte aHolidayEndDay22, byte aHolidayEndDay23, byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetUnlockCardBuffer", SetLastError = true)]
        public static extern IntPtr GetUnlockCardBufferV8(UInt32 aCardSN, ref int result, ref int aBufferCount, UInt16 aAreaNo, UInt16 aTimesEffective, UInt32 aStartConsumerID, UInt32 aEndConsumerID, DateTime aStartDate, DateTime aEndDate, bool aBitBat, bool aBitCover, bool aBitDiscard, bool aBitMegnatic, bool aBitValve);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetCheckCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetCheckCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt32 aConsumerID, ref byte aConsumerType, ref byte aBuyTimes, ref Double aOverdraftThreshold, ref Double aRemainWaring, ref Double aConsumedCredit, ref Double aConsumedCreditMothly,
                                ref Double aOverdraftCredit, ref Double aRemainCredit, ref Double aQuantityTotal, ref Double aQuantityTotalNeg, ref Double aThisMonthAmount,
                                ref Double aThisMonthQuantity, ref Double aMonthQuantity0, ref Double aMonthQuantity1, ref Double aMonthQuantity2, ref Double aMonthQuantity3, ref Double aMonthQuantity4, ref Double aMonthQuantity5,
                                ref Double aMonthQuantity6, ref Double aMonthQuantity7, ref Double aMonthQuantity8, ref Double aMonthQuantity9, ref Double aMonthQuantity10, ref Double aMonthQuantity11, ref UInt16 aMeterState, ref bool aBitWeekEndFri,
                                ref bool aBitWeekEndSat, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aBatErrorTimes, ref byte aMegnaticTimes, ref byte aValveErrorTimes,
                                ref byte aOpenCoverTimes, ref DateTime aOpenCoverDate, ref DateTime aSysTime);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetCheckHolCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetCheckHolCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref byte aChargeMode, ref Double aFixFee, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5,
                                ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7,
                                ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7,
                                ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7,
                                ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15,
                                ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23,
                                ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6,
                                ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14,
                                ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22,
                                ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6,
                                ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14,
                                ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22,
                                ref byte aHolidayEndDay23, ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetClearCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetClearCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref bool aBitAreaNo,
                                ref bool aBitBatEx, ref bool aBitHoliday, ref bool aBitMonthQuantity, ref bool aBitUsed, ref bool aBitWarning, ref bool aBitWorkTime, ref bool aBitStep);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetSetAreaNoCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetSetAreaNoCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref DateTime aStartDate, ref DateTime aEndDate);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetSettingCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetSettingCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref DateTime aSysTime,
                                ref bool aBitConsumerType, ref bool aBitHoliday, ref bool aBitOverdraftThreshold, ref bool aBitRemainWaring, ref bool aBitStepPar, ref bool aBitSysTime,
                                ref bool aBitWorkTime, ref bool aBitDisable, ref bool aBitWeekEndFri, ref bool aBitWeekEndSat, ref byte aConsumerType, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin, ref byte aChargeMode,
                                ref Double aRemainWaring, ref Double aOverdraftThreshold, ref Double aFixFee, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3, ref Double aVaraibleFee4, ref Double aVaraibleFee5,
                                ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0, ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7,
                                ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5, ref Double aLevel6, ref Double aLevel7,
                                ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7,
                                ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15,
                                ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23,
                                ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3, ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6,
                                ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14,
                                ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22,
                                ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6,
                                ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14,
                                ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22,
                                ref byte aHolidayEndDay23, ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMCardTranV8", EntryPoint = "GetUnlockCardData", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetUnlockCardDataV8(UInt32 aCardSN, IntPtr aBuffer,
                                ref UInt16 aAreaNo, ref UInt16 aTimesEffective, ref UInt32 aStartConsumerID, ref UInt32 aEndConsumerID, ref DateTime aStartDate, ref DateTime aEndDate, ref bool aBitBat,
                                ref bool aBitCover, ref bool aBitDiscard, ref bool aBitMegnatic, ref bool aBitValve);
        #endregion
        //==============================================
        //CommonMeter Function
        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 CheckCard(Int16 Valve, float WaterAmt, Int16 Item, Int16 syscode, Int16 syskey, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 RecycleCard(Int16 syscode, Int16 syskey, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 ClearCard(Int16 ClearItem, Int16 syscode, Int16 syskey, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 ClockCard(Int16 Way, Int16 year, Int16 month, Int16 day, Int16 hour, Int16 minute, Int16 second, Int16 syscode, Int16 syskey, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 SuperResetCard(Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 SuperServiceCard(Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 SuperSetCard(float amount, Int16 alarm, Int16 store, Int16 dredit, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 ChangeCard(Int16 syscode, Int16 syskey, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 Sale(Int16 syscode, Int16 syskey, string customID, Int16 meterID,
                      Int16 count, float amount, Int16 alarm, Int16 store, Int16 dredit, Int16 valve, Int16 metertype, Int16 aPort);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 ReadData(Int16 meterID, ref Int16 syscode, ref Int32 customID, ref Int16 cardcount,
                            ref Int16 metercount, ref float cardamount, ref float remain, ref float totalused, ref float overdraft, ref float m1,
                           ref float m2, ref float m3, ref float m4, ref float m5, ref float m6, ref float m7, ref float m8, ref float m9,
                           ref float m10, ref float m11, ref float m12, Int16 port);

        [DllImport("commonmeter", SetLastError = true)]
        public static extern Int16 ReadData1(Int16 meterID, ref Int16 syscode, ref Int32 customID, ref Int16 cardcount,
                            ref Int16 metercount, ref float cardamount, ref float remain, ref float totalused, ref float overdraft, ref float m1,
                           ref float m2, ref float m3, ref float m4, ref float m5, ref float m6, ref float m7, ref float m8, ref float m9,
                           ref float m10, ref float m11, ref float m12, ref Int16 year, ref Int16 month, ref Int16 day, Int16 port);

        //JDMultiMifareDLLFunction
        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int SetPortAndBaud(int Baud, int Port);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeAreaSettingCard(UInt16 AreaNo);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ClearCardData(UInt16 AreaNo);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCheckCard(UInt16 AreaNo);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCleanAwayCard(UInt16 AreaNo);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCollateTimeCard(UInt16 AreaNo, DateTime SysTime, int Week);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSysCollateTimeCard(UInt16 AreaNo, DateTime SysTime, int Week);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSettingCard(UInt16 AreaNo,
                                        double PriceOne,
                                        double PriceTwo,
                                        double PriceThree,
                                        double PriceFour,
                                        double BasicFee,
                                        int PriceOneQuantity,
                                        int PriceTwoQuantity,
                                        int PriceThreeQuantity,
                                        int WarningMoney);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeUserCard(UInt16 AreaNo,
                                        long MeterSN,
                                        int BuyTimes,
                                        double BuyMoney,
                                        double MoneyBak);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetCardType(UInt16 AreaNo,
                                    ref int CardType);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadSettingCardData(UInt16 AreaNo,
                                    ref double PriceOne,
                                    ref double PriceTwo,
                                    ref double PriceThree,
                                    ref double PriceFour,
                                    ref double BasicFee,
                                    ref int PriceOneQuantity,
                                    ref int PriceTwoQuantity,
                                    ref int PriceThreeQuantity,
                                    ref int WarningMoney);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadCollateTimeCardData(UInt16 AreaNo,
                                    ref DateTime SysTime,
                                    ref int Week);

        [DllImport("JDMultiMifareDLL", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true,
                                    CallingConvention = CallingConvention.StdCall)]

        public static extern int ReadUserCardData(UInt16 AreaNo,
                                    ref long MeterSN,
                                    ref int BuyTimes,
                                    ref double BuyMoney,
                                    ref double PriceOne,
                                    ref double PriceTwo,
                                    ref double PriceThree,
                                    ref double PriceFour,
                                    ref double BasicFee,
                                    ref int PriceOneQuantity,
                                    ref int PriceTwoQuantity,
                                    ref int PriceThreeQuantity,
                                    ref int WarningMoney,
                                    ref int MeterState,
                                    ref int OpenTimes,
                                    ref int BatteryTimes,
                                    ref int StateBatEx,
                                    ref int StateCover,
                                    ref int StateEmergency,
                                    ref int Week,
                                    ref double Balance,
                                    ref double Overdraw,
                                    ref double ThisMonthMoney,
                                    ref double ThisMonthQuantity,
                                    ref double MonthQuantity12,
                                    ref double MonthQuantity11,
                                    ref double MonthQuantity10,
                                    ref double MonthQuantity9,
                                    ref double MonthQuantity8,
                                    ref double MonthQuantity7,
                                    ref double MonthQuantity6,
                                    ref double MonthQuantity5,
                                    ref double MonthQuantity4,
                                    ref double MonthQuantity3,
                                    ref double MonthQuantity2,
                                    ref double MonthQuantity1,
                                    ref double QuantityTotal,
                                    ref double CardTime,
                                    ref double LastOpenDate,
                                    ref double LastBatteryDate,
                                    ref double OverdrawDate);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeExportCard(UInt16 AreaNo);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadCheckCardData(UInt16 AreaNo,
                                    ref long MeterSN,
                                    ref int BuyTimes,
                                    ref double PriceOne,
                                    ref double PriceTwo,
                                    ref double PriceThree,
                                    ref double PriceFour,
                                    ref double BasicFee,
                                    ref int PriceOneQuantity,
                                    ref int PriceTwoQuantity,
                                    ref int PriceThreeQuantity,
                                    ref int WarningMoney,
                                    ref int MeterState,
                                    ref double Balance,
                                    ref double Overdraw,
                                    ref double ThisMonthMoney,
                                    ref double ThisMonthQuantity,
                                    ref double QuantityTotal,
                                    ref double MonthQuantity12,
                                    ref double MonthQuantity11,
                                    ref double MonthQuantity10,
                                    ref double MonthQuantity9,
                                    ref double MonthQuantity8,
                                    ref double MonthQuantity7,
                                    ref double MonthQuantity6,
                                    ref double MonthQuantity5,
                                    ref double MonthQuantity4,
                                    ref double MonthQuantity3,
                                    ref double MonthQuantity2,
                                    ref double MonthQuantity1,
                                    ref DateTime CardTime,
                                    ref double OverdrawDate);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadImportCardData(UInt16 AreaNo,
                                    ref long MeterSN,
                                    ref int BuyTimes,
                                    ref double BuyMoney,
                                    ref double PriceOne,
                                    ref double PriceTwo,
                                    ref double PriceThree,
                                    ref double PriceFour,
                                    ref double BasicFee,
                                    ref int PriceOneQuantity,
                                    ref int PriceTwoQuantity,
                                    ref int PriceThreeQuantity,
                                    ref int WarningMoney,
                                    ref double Balance,
                                    ref double Overdraw,
                                    ref double ThisMonthMoney,
                                    ref double ThisMonthQuantity,
                                    ref double MonthQuantity12,
                                    ref double MonthQuantity11,
                                    ref double MonthQuantity10,
                                    ref double MonthQuantity9,
                                    ref double MonthQuantity8,
                                    ref double MonthQuantity7,
                                    ref double MonthQuantity6,
                                    ref double MonthQuantity5,
                                    ref double MonthQuantity4,
                                    ref double MonthQuantity3,
                                    ref double MonthQuantity2,
                                    ref double MonthQuantity1);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeUnlockCard(
                                    bool aBitCover,
                                    bool aBitExBattery,
                                    bool aBitLeakage,
                                    bool aBitPulse,
                                    bool aBitTimesFrieMode,
                                    bool aBitValve,
                                    System.UInt32 aStartConsumerID,
                                    System.UInt32 aEndConsumerID,
                                    System.DateTime aStartDate,
                                    System.DateTime aEndDate,
                                    byte aTimesEffective);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCheckCard(bool aCloseValve);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakePrepayCard(
                                    bool aFreeFlag,
                                    double aCredit,
                                    System.DateTime aStartDate,
                                    System.DateTime aEndDate,
                                    byte aTimesEffective);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeClearCard(
                                    System.UInt32 aStartConsumerID,
                                    System.UInt32 aEndConsumerID,
                                    System.DateTime aStartDate,
                                    System.DateTime aEndDate,
                                    byte aTimesEffective);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSettingCard(
                                    System.UInt32 aStartConsumerID,
                                    System.UInt32 aEndConsumerID,
                                    System.DateTime aStartDate,
                                    System.DateTime aEndDate,
                                    System.DateTime aSysTime,
                                    bool aBitDateTimeEn,
                                    bool aBitDaylightSavingEn,
                                    bool aBitKeyEn,
                                    bool aBitMeterDNEn,
                                    bool aBitPeriodConsumptionEn,
                                    bool aBitStepEn,
                                    bool aBitTimeFireModeEn,
                                    bool aBitWorkTimeEn,
                                    bool aDaylightSavingFlag,
                                    bool aIsDaylightSaving,
                                    byte aTimesEffective,
                                    byte aHoursFireMode,
                                    byte aMeterDN,
                                    byte aPeriodConsumption,
                                    byte aWorkTimeEndHour,
                                    byte aWorkTimeEndMin,
                                    byte aWorkTimeStartHour,
                                    byte aWorkTimeStartMin,
                                    double aLevel1,
                                    double aLevel2,
                                    double aPrice1,
                                    double aPrice2,
                                    double aPrice3);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeUserCard(
                                    bool aOpenCardFlag,
                                    bool aLostCardFlag,
                                    bool aBitRemainWaringEn,
                                    bool aBitHolidayEn,
                                    bool aBitWorkTimeEn,
                                    bool aBitTimeFireModeEn,
                                    bool aBitDaylightSavingEn,
                                    bool aBitPeriodConsumptionEn,
                                    bool aBitWorkTimeCommandEn,
                                    bool aWorkTimeEnable,
                                    bool aDaylightSavingFlag,
                                    byte aConsumerType,
                                    byte aBuyTimes,
                                    System.UInt32 aConsumerID,
                                    System.UInt32 aMeterID,
                                    double aMainCredit,
                                    double aLastCredit,
                                    double aAlternativeCredit,
                                    double aRemainWaring,
                                    double aPrice1,
                                    double aPrice2,
                                    double aPrice3,
                                    double aLevel1,
                                    double aLevel2,
                                    System.DateTime aCreditDate,
                                    byte aHolidayStartDay1,
                                    byte aHolidayStartMonth1,
                                    byte aHolidayEndDay1,
                                    byte aHolidayStartDay2,
                                    byte aHolidayStartMonth2,
                                    byte aHolidayEndDay2,
                                    byte aWorkTimeStartHour,
                                    byte aWorkTimeStartMin,
                                    byte aWorkTimeEndHour,
                                    byte aWorkTimeEndMin,
                                    byte aHoursFireMode,
                                    byte aPeriodConsumption);

        [DllImport("JDMultiMifareDLL", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int MakeReplaceCard(
                                    byte aCardSort,
                                    byte aBuyTimes,
                                    byte aConsumerType,
                                    byte aHolidayEndDay1,
                                    byte aHolidayEndDay2,
                                    byte aHolidayStartDay1,
                                    byte aHolidayStartDay2,
                                    byte aHolidayStartMonth1,
                                    byte aHolidayStartMonth2,
                                    byte aHoursFireMode,
                                    byte aOpenBatteryTimes,
                                    byte aOpenCoverTimes,
                                    byte aPeriodConsumption,
                                    byte aWorkTimeEndHour,
                                    byte aWorkTimeEndMin,
                                    byte aWorkTimeStartHour,
                                    byte aWorkTimeStartMin,
                                    System.UInt32 aConsumerID,
                                    System.UInt32 aMeterState,
                                    double aLevel1,
                                    double aLevel2,
                                    double aMonthQuantity1,
                                    double aMonthQuantity10,
                                    double aMonthQuantity11,
                                    double aMonthQuantity12,
                                    double aMonthQuantity2,
                                    double aMonthQuantity3,
                                    double aMonthQuantity4,
                                    double aMonthQuantity5,
                                    double aMonthQuantity6,
                                    double aMonthQuantity7,
                                    double aMonthQuantity8,
                                    double aMonthQuantity9,
                                    double aOverdraftCredit,
                                    double aPrice1,
                                    double aPrice2,
                                    double aPrice3,
                                    double aQuantityTotal,
                                    double aRemainCredit,
                                    double aRemainWaring,
                                    double aThisMonthMoney,
                                    double aThisMonthQuantity,
                                    System.DateTime aOpenBatteryDate,
                                    System.DateTime aOpenCoverDate,
                                    System.DateTime aOverdraftDate,
                                    System.DateTime aSysTime);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadReplaceCardData(
                                    ref byte aCardSort,
                                    ref byte aBuyTimes,
                                    ref byte aConsumerType,
                                    ref byte aHolidayEndDay1,
                                    ref byte aHolidayEndDay2,
                                    ref byte aHolidayStartDay1,
                                    ref byte aHolidayStartDay2,
                                    ref byte aHolidayStartMonth1,
                                    ref byte aHolidayStartMonth2,
                                    ref byte aHoursFireMode,
                                    ref byte aOpenBatteryTimes,
                                    ref byte aOpenCoverTimes,
                                    ref byte aPeriodConsumption,
                                    ref byte aWorkTimeEndHour,
                                    ref byte aWorkTimeEndMin,
                                    ref byte aWorkTimeStartHour,
                                    ref byte aWorkTimeStartMin,
                                    ref System.UInt32 aConsumerID,
                                    ref System.UInt32 aMeterState,
                                    ref double aLevel1,
                                    ref double aLevel2,
                                    ref double aMonthQuantity1,
                                    ref double aMonthQuantity10,
                                    ref double aMonthQuantity11,
                                    ref double aMonthQuantity12,
                                    ref double aMonthQuantity2,
                                    ref double aMonthQuantity3,
                                    ref double aMonthQuantity4,
                                    ref double aMonthQuantity5,
                                    ref double aMonthQuantity6,
                                    ref double aMonthQuantity7,
                                    ref double aMonthQuantity8,
                                    ref double aMonthQuantity9,
                                    ref double aOverdraftCredit,
                                    ref double aPrice1,
                                    ref double aPrice2,
                                    ref double aPrice3,
                                    ref double aQuantityTotal,
                                    ref double aRemainCredit,
                                    ref double aRemainWaring,
                                    ref double aThisMonthMoney,
                                    ref double aThisMonthQuantity,
                                    ref System.DateTime aOpenBatteryDate,
                                    ref System.DateTime aOpenCoverDate,
                                    ref System.DateTime aOverdraftDate,
                                    ref System.DateTime aSysTime);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSetMeterIDCard(
                                    System.UInt32 aMeterID);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetCardType(
                                    ref int CardType);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadCheckCardData(
                                    ref bool aCloseValve,
                                    ref byte aBuyTimesMeter,
                                    ref byte aConsumerTypeMeter,
                                    ref byte aHolidayEndDay1,
                                    ref byte aHolidayEndDay2,
                                    ref byte aHolidayStartDay1,
                                    ref byte aHolidayStartDay2,
                                    ref byte aHolidayStartMonth1,
                                    ref byte aHolidayStartMonth2,
                                    ref byte aHoursFireMode,
                                    ref byte aLeakageRecDays,
                                    ref byte aLeakageTimes,
                                    ref byte aMeterDN,
                                    ref byte aOpenBatteryTimes,
                                    ref byte aOpenCoverTimes,
                                    ref byte aPeriodConsumption,
                                    ref byte aPeriodFireMode,
                                    ref byte aPulseErrorDays,
                                    ref byte aValveErrorTimes,
                                    ref byte aValveTimes,
                                    ref byte aVersionSoft,
                                    ref byte aVersionSystem,
                                    ref byte aWorkTimeEndHour,
                                    ref byte aWorkTimeEndMin,
                                    ref byte aWorkTimeStartHour,
                                    ref byte aWorkTimeStartMin,
                                    ref System.UInt32 aConsumerID,
                                    ref System.UInt32 aMeterID,
                                    ref System.UInt32 aMeterState,
                                    ref double aLevel1,
                                    ref double aLevel2,
                                    ref double aPrice1,
                                    ref double aPrice2,
                                    ref double aPrice3,
                                    ref double aOverdraftCredit,
                                    ref double aQuantityTotal,
                                    ref double aQuantityTotalNeg,
                                    ref double aConsumedCredit,
                                    ref double aRemainCredit,
                                    ref double aRemainWaring,
                                    ref double aThisMonthMoney,
                                    ref double aThisMonthQuantity,
                                    ref double aMonthQuantity1,
                                    ref double aMonthQuantity2,
                                    ref double aMonthQuantity3,
                                    ref double aMonthQuantity4,
                                    ref double aMonthQuantity5,
                                    ref double aMonthQuantity6,
                                    ref double aMonthQuantity7,
                                    ref double aMonthQuantity8,
                                    ref double aMonthQuantity9,
                                    ref double aMonthQuantity10,
                                    ref double aMonthQuantity11,
                                    ref double aMonthQuantity12,
                                    ref System.DateTime aOpenBatteryDate,
                                    ref System.DateTime aOpenCoverDate,
                                    ref System.DateTime aOverdraftDate,
                                    ref System.DateTime aPulseDate,
                                    ref System.DateTime aSysTime,
                                    ref System.DateTime aValveCloseDate,
                                    ref System.DateTime aValveOpenDate);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadSettingCardData(
                                    ref System.UInt32 aStartConsumerID,
                                    ref System.UInt32 aEndConsumerID,
                                    ref System.DateTime aStartDate,
                                    ref System.DateTime aEndDate,
                                    ref System.DateTime aSysTime,
                                    ref bool aBitDateTimeEn,
                                    ref bool aBitDaylightSavingEn,
                                    ref bool aBitKeyEn,
                                    ref bool aBitMeterDNEn,
                                    ref bool aBitPeriodConsumptionEn,
                                    ref bool aBitStepEn,
                                    ref bool aBitTimeFireModeEn,
                                    ref bool aBitWorkTimeEn,
                                    ref bool aDaylightSavingFlag,
                                    ref bool aIsDaylightSaving,
                                    ref byte aTimesEffective,
                                    ref byte aHoursFireMode,
                                    ref byte aMeterDN,
                                    ref byte aPeriodConsumption,
                                    ref byte aWorkTimeEndHour,
                                    ref byte aWorkTimeEndMin,
                                    ref byte aWorkTimeStartHour,
                                    ref byte byteaWorkTimeStartMin,
                                    ref double aLevel1,
                                    ref double aLevel2,
                                    ref double aPrice1,
                                    ref double aPrice2,
                                    ref double aPrice3);

        [DllImport("JDMultiMifareDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadUnlockCardData(
                                    ref bool aBitCover,
                                    ref bool aBitExBattery,
                                    ref bool aBitLeakage,
                                    ref bool aBitPulse,
                                    ref bool aBitTimesFrieMode,
                                    ref bool aBitValve,
                                    ref System.UInt32 aStartConsumerID,
                                    ref System.UInt32 aEndConsumerID,
                                    ref System.DateTime aStartDate,
                                    ref System.DateTime aEndDate,
                                    ref byte aTimesEffective);
        //SWMultiMifareEGYWMDLLFunction
        //===============================================================================================
        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeUnlockCard(byte aReaderType,
                                            UInt16 aAreaNo,
                                            UInt16 aTimesEffective,
                                            UInt32 aStartConsumerID,
                                            UInt32 aEndConsumerID,
                                            DateTime aStartDate,
                                            DateTime aEndDate,
                                            bool aBitBat,
                                            bool aBitCover,
                                            bool aBitDiscard,
                                            bool aBitMegnatic,
                                            bool aBitValve);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadUnlockCardData(byte aReaderType,
                                            ref UInt16 aAreaNo,
                                            ref UInt16 aTimesEffective,
                                            ref UInt32 aStartConsumerID,
                                            ref UInt32 aEndConsumerID,
                                            ref DateTime aStartDate,
                                            ref DateTime aEndDate,
                                            ref bool aBitBat,
                                            ref bool aBitCover,
                                            ref bool aBitDiscard,
                                            ref bool aBitMegnatic,
                                            ref bool aBitValve);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadCheckCardData(byte aReaderType,
                                            ref UInt16 aAreaNo,
                                            ref UInt32 aConsumerID,
                                            ref byte aConsumerType,
                                            ref byte aBuyTimes,
                                            ref double aOverdraftThreshold,
                                            ref double aRemainWaring,
                                            ref double aConsumedCredit,
                                            ref double aConsumedCreditMothly,
                                            ref double aOverdraftCredit,
                                            ref double aRemainCredit,
                                            ref double aQuantityTotal,
                                            ref double aQuantityTotalNeg,
                                            ref double aThisMonthAmount,
                                            ref double aThisMonthQuantity,
                                            ref double aMonthQuantity0,
                                            ref double aMonthQuantity1,
                                            ref double aMonthQuantity2,
                                            ref double aMonthQuantity3,
                                            ref double aMonthQuantity4,
                                            ref double aMonthQuantity5,
                                            ref double aMonthQuantity6,
                                            ref double aMonthQuantity7,
                                            ref double aMonthQuantity8,
                                            ref double aMonthQuantity9,
                                            ref double aMonthQuantity10,
                                            ref double aMonthQuantity11,
                                            ref UInt16 aMeterState,
                                            ref bool aBitWeekEndFri,
                                            ref bool aBitWeekEndSat,
                                            ref byte aWorkTimeStartHour,
                                            ref byte aWorkTimeStartMin,
                                            ref byte aWorkTimeEndHour,
                                            ref byte aWorkTimeEndMin,
                                            ref byte aBatErrorTimes,
                                            ref byte aMegnaticTimes,
                                            ref byte aValveErrorTimes,
                                            ref byte aOpenCoverTimes,
                                            ref DateTime aOpenCoverDate,
                                            ref DateTime aSysTime);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadMassCheckCardData(byte aReaderType,
                                            byte aIndex,
                                            ref int aCount,
                                            ref UInt16 aAreaNo,
                                            ref UInt32 aConsumerID,
                                            ref byte aConsumerType,
                                            ref byte aBuyTimes,
                                            ref double aOverdraftThreshold,
                                            ref double aRemainWaring,
                                            ref double aConsumedCredit,
                                            ref double aConsumedCreditMothly,
                                            ref double aOverdraftCredit,
                                            ref double aRemainCredit,
                                            ref double aQuantityTotal,
                                            ref double aQuantityTotalNeg,
                                            ref double aThisMonthAmount,
                                            ref double aThisMonthQuantity,
                                            ref double aMonthQuantity0,
                                            ref double aMonthQuantity1,
                                            ref double aMonthQuantity2,
                                            ref double aMonthQuantity3,
                                            ref double aMonthQuantity4,
                                            ref double aMonthQuantity5,
                                            ref double aMonthQuantity6,
                                            ref double aMonthQuantity7,
                                            ref double aMonthQuantity8,
                                            ref double aMonthQuantity9,
                                            ref double aMonthQuantity10,
                                            ref double aMonthQuantity11,
                                            ref UInt16 aMeterState,
                                            ref bool aBitWeekEndFri,
                                            ref bool aBitWeekEndSat,
                                            ref byte aWorkTimeStartHour,
                                            ref byte aWorkTimeStartMin,
                                            ref byte aWorkTimeEndHour,
                                            ref byte aWorkTimeEndMin,
                                            ref byte aBatErrorTimes,
                                            ref byte aMegnaticTimes,
                                            ref byte aValveErrorTimes,
                                            ref byte aOpenCoverTimes,
                                            out DateTime aOpenCoverDate,
                                            out DateTime aSysTime);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int InitMassCheckCard(byte aReaderType);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ClearCardData(byte aReaderType);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCheckCard(byte aReaderType);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeMassCheckCard(byte aReaderType);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeCheckHolCard(byte aReaderType);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetCardType(byte aReaderType, ref int CardType, ref UInt32 aCardSN);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadCheckHolCardData(byte aReaderType,
                                            ref byte aChargeMode,
                                            ref double aFixFee,
                                            ref double aVaraibleFee0,
                                            ref double aVaraibleFee1,
                                            ref double aVaraibleFee2,
                                            ref double aVaraibleFee3,
                                            ref double aVaraibleFee4,
                                            ref double aVaraibleFee5,
                                            ref double aVaraibleFee6,
                                            ref double aVaraibleFee7,
                                            ref double aVaraibleFee8,
                                            ref double aPrice0,
                                            ref double aPrice1,
                                            ref double aPrice2,
                                            ref double aPrice3,
                                            ref double aPrice4,
                                            ref double aPrice5,
                                            ref double aPrice6,
                                            ref double aPrice7,
                                            ref double aPrice8,
                                            ref double aLevel0,
                                            ref double aLevel1,
                                            ref double aLevel2,
                                            ref double aLevel3,
                                            ref double aLevel4,
                                            ref double aLevel5,
                                            ref double aLevel6,
                                            ref double aLevel7,
                                            ref byte aHolidayStartMonth0,
                                            ref byte aHolidayStartMonth1,
                                            ref byte aHolidayStartMonth2,
                                            ref byte aHolidayStartMonth3,
                                            ref byte aHolidayStartMonth4,
                                            ref byte aHolidayStartMonth5,
                                            ref byte aHolidayStartMonth6,
                                            ref byte aHolidayStartMonth7,
                                            ref byte aHolidayStartMonth8,
                                            ref byte aHolidayStartMonth9,
                                            ref byte aHolidayStartMonth10,
                                            ref byte aHolidayStartMonth11,
                                            ref byte aHolidayStartMonth12,
                                            ref byte aHolidayStartMonth13,
                                            ref byte aHolidayStartMonth14,
                                            ref byte aHolidayStartMonth15,
                                            ref byte aHolidayStartMonth16,
                                            ref byte aHolidayStartMonth17,
                                            ref byte aHolidayStartMonth18,
                                            ref byte aHolidayStartMonth19,
                                            ref byte aHolidayStartMonth20,
                                            ref byte aHolidayStartMonth21,
                                            ref byte aHolidayStartMonth22,
                                            ref byte aHolidayStartMonth23,
                                            ref byte aHolidayStartMonth24,
                                            ref byte aHolidayStartDay0,
                                            ref byte aHolidayStartDay1,
                                            ref byte aHolidayStartDay2,
                                            ref byte aHolidayStartDay3,
                                            ref byte aHolidayStartDay4,
                                            ref byte aHolidayStartDay5,
                                            ref byte aHolidayStartDay6,
                                            ref byte aHolidayStartDay7,
                                            ref byte aHolidayStartDay8,
                                            ref byte aHolidayStartDay9,
                                            ref byte aHolidayStartDay10,
                                            ref byte aHolidayStartDay11,
                                            ref byte aHolidayStartDay12,
                                            ref byte aHolidayStartDay13,
                                            ref byte aHolidayStartDay14,
                                            ref byte aHolidayStartDay15,
                                            ref byte aHolidayStartDay16,
                                            ref byte aHolidayStartDay17,
                                            ref byte aHolidayStartDay18,
                                            ref byte aHolidayStartDay19,
                                            ref byte aHolidayStartDay20,
                                            ref byte aHolidayStartDay21,
                                            ref byte aHolidayStartDay22,
                                            ref byte aHolidayStartDay23,
                                            ref byte aHolidayStartDay24,
                                            ref byte aHolidayEndDay0,
                                            ref byte aHolidayEndDay1,
                                            ref byte aHolidayEndDay2,
                                            ref byte aHolidayEndDay3,
                                            ref byte aHolidayEndDay4,
                                            ref byte aHolidayEndDay5,
                                            ref byte aHolidayEndDay6,
                                            ref byte aHolidayEndDay7,
                                            ref byte aHolidayEndDay8,
                                            ref byte aHolidayEndDay9,
                                            ref byte aHolidayEndDay10,
                                            ref byte aHolidayEndDay11,
                                            ref byte aHolidayEndDay12,
                                            ref byte aHolidayEndDay13,
                                            ref byte aHolidayEndDay14,
                                            ref byte aHolidayEndDay15,
                                            ref byte aHolidayEndDay16,
                                            ref byte aHolidayEndDay17,
                                            ref byte aHolidayEndDay18,
                                            ref byte aHolidayEndDay19,
                                            ref byte aHolidayEndDay20,
                                            ref byte aHolidayEndDay21,
                                            ref byte aHolidayEndDay22,
                                            ref byte aHolidayEndDay23,
                                            ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadSetAreaNoCardData(byte aReaderType,
                                            ref UInt16 aAreaNo,
                                            ref UInt16 aTimesEffective,
                                            ref DateTime aStartDate,
                                            ref DateTime aEndDate);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeClearCard(byte aReaderType,
                                            UInt16 aAreaNo,
                                            UInt16 aTimesEffective,
                                            UInt32 aStartConsumerID,
                                            UInt32 aEndConsumerID,
                                            DateTime aStartDate,
                                            DateTime aEndDate,
                                            bool aBitAreaNo,
                                            bool aBitBatEx,
                                            bool aBitHoliday,
                                            bool aBitMonthQuantity,
                                            bool aBitUsed,
                                            bool aBitWarning,
                                            bool aBitWorkTime,
                                            bool aBitStep);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadClearCardData(byte aReaderType,
                                            ref UInt16 aAreaNo,
                                            ref UInt16 aTimesEffective,
                                            ref UInt32 aStartConsumerID,
                                            ref UInt32 aEndConsumerID,
                                            ref DateTime aStartDate,
                                            ref DateTime aEndDate,
                                            ref bool aBitAreaNo,
                                            ref bool aBitBatEx,
                                            ref bool aBitHoliday,
                                            ref bool aBitMonthQuantity,
                                            ref bool aBitUsed,
                                            ref bool aBitWarning,
                                            ref bool aBitWorkTime,
                                            ref bool aBitStep);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSettingCard(byte aReaderType,
                                            UInt16 aAreaNo,
                                            UInt16 aTimesEffective,
                                            UInt32 aStartConsumerID,
                                            UInt32 aEndConsumerID,
                                            DateTime aStartDate,
                                            DateTime aEndDate,
                                            DateTime aSysTime,
                                            bool aBitHoliday,
                                            bool aBitOverdraftThreshold,
                                            bool aBitRemainWaring,
                                            bool aBitStepPar,
                                            bool aBitSysTime,
                                            bool aBitWorkTime,
                                            bool aBitDisable,
                                            bool aBitWeekEndFri,
                                            bool aBitWeekEndSat,
                                            bool aBitConsumerType,
                                            byte aConsumerType,
                                            byte aWorkTimeStartHour,
                                            byte aWorkTimeStartMin,
                                            byte aWorkTimeEndHour,
                                            byte aWorkTimeEndMin,
                                            byte aChargeMode,
                                            Double aRemainWaring,
                                            Double aOverdraftThreshold,
                                            Double aFixFee,
                                            Double aVaraibleFee0,
                                            Double aVaraibleFee1,
                                            Double aVaraibleFee2,
                                            Double aVaraibleFee3,
                                            Double aVaraibleFee4,
                                            Double aVaraibleFee5,
                                            Double aVaraibleFee6,
                                            Double aVaraibleFee7,
                                            Double aVaraibleFee8,
                                            Double aPrice0,
                                            Double aPrice1,
                                            Double aPrice2,
                                            Double aPrice3,
                                            Double aPrice4,
                                            Double aPrice5,
                                            Double aPrice6,
                                            Double aPrice7,
                                            Double aPrice8,
                                            Double aLevel0,
                                            Double aLevel1,
                                            Double aLevel2,
                                            Double aLevel3,
                                            Double aLevel4,
                                            Double aLevel5,
                                            Double aLevel6,
                                            Double aLevel7,
                                            byte aHolidayStartMonth0,
                                            byte aHolidayStartMonth1,
                                            byte aHolidayStartMonth2,
                                            byte aHolidayStartMonth3,
                                            byte aHolidayStartMonth4,
                                            byte aHolidayStartMonth5,
                                            byte aHolidayStartMonth6,
                                            byte aHolidayStartMonth7,
                                            byte aHolidayStartMonth8,
                                            byte aHolidayStartMonth9,
                                            byte aHolidayStartMonth10,
                                            byte aHolidayStartMonth11,
                                            byte aHolidayStartMonth12,
                                            byte aHolidayStartMonth13,
                                            byte aHolidayStartMonth14,
                                            byte aHolidayStartMonth15,
                                            byte aHolidayStartMonth16,
                                            byte aHolidayStartMonth17,
                                            byte aHolidayStartMonth18,
                                            byte aHolidayStartMonth19,
                                            byte aHolidayStartMonth20,
                                            byte aHolidayStartMonth21,
                                            byte aHolidayStartMonth22,
                                            byte aHolidayStartMonth23,
                                            byte aHolidayStartMonth24,
                                            byte aHolidayStartDay0,
                                            byte aHolidayStartDay1,
                                            byte aHolidayStartDay2,
                                            byte aHolidayStartDay3,
                                            byte aHolidayStartDay4,
                                            byte aHolidayStartDay5,
                                            byte aHolidayStartDay6,
                                            byte aHolidayStartDay7,
                                            byte aHolidayStartDay8,
                                            byte aHolidayStartDay9,
                                            byte aHolidayStartDay10,
                                            byte aHolidayStartDay11,
                                            byte aHolidayStartDay12,
                                            byte aHolidayStartDay13,
                                            byte aHolidayStartDay14,
                                            byte aHolidayStartDay15,
                                            byte aHolidayStartDay16,
                                            byte aHolidayStartDay17,
                                            byte aHolidayStartDay18,
                                            byte aHolidayStartDay19,
                                            byte aHolidayStartDay20,
                                            byte aHolidayStartDay21,
                                            byte aHolidayStartDay22,
                                            byte aHolidayStartDay23,
                                            byte aHolidayStartDay24,
                                            byte aHolidayEndDay0,
                                            byte aHolidayEndDay1,
                                            byte aHolidayEndDay2,
                                            byte aHolidayEndDay3,
                                            byte aHolidayEndDay4,
                                            byte aHolidayEndDay5,
                                            byte aHolidayEndDay6,
                                            byte aHolidayEndDay7,
                                            byte aHolidayEndDay8,
                                            byte aHolidayEndDay9,
                                            byte aHolidayEndDay10,
                                            byte aHolidayEndDay11,
                                            byte aHolidayEndDay12,
                                            byte aHolidayEndDay13,
                                            byte aHolidayEndDay14,
                                            byte aHolidayEndDay15,
                                            byte aHolidayEndDay16,
                                            byte aHolidayEndDay17,
                                            byte aHolidayEndDay18,
                                            byte aHolidayEndDay19,
                                            byte aHolidayEndDay20,
                                            byte aHolidayEndDay21,
                                            byte aHolidayEndDay22,
                                            byte aHolidayEndDay23,
                                            byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadSettingCardData(byte aReaderType,
                                            ref UInt16 aAreaNo,
                                            ref UInt16 aTimesEffective,
                                            ref UInt32 aStartConsumerID,
                                            ref UInt32 aEndConsumerID,
                                            ref DateTime aStartDate,
                                            ref DateTime aEndDate,
                                            ref DateTime aSysTime,
                                            ref bool aBitConsumerType,
                                            ref bool aBitHoliday,
                                            ref bool aBitOverdraftThreshold,
                                            ref bool aBitRemainWaring,
                                            ref bool aBitStepPar,
                                            ref bool aBitSysTime,
                                            ref bool aBitWorkTime,
                                            ref bool aBitDisable,
                                            ref bool aBitWeekEndFri,
                                            ref bool aBitWeekEndSat,
                                            ref byte aConsumerType,
                                            ref byte aWorkTimeStartHour,
                                            ref byte aWorkTimeStartMin,
                                            ref byte aWorkTimeEndHour,
                                            ref byte aWorkTimeEndMin,
                                            ref byte aChargeMode,
                                            ref Double aRemainWaring,
                                            ref Double aOverdraftThreshold,
                                            ref Double aFixFee,
                                            ref Double aVaraibleFee0,
                                            ref Double aVaraibleFee1,
                                            ref Double aVaraibleFee2,
                                            ref Double aVaraibleFee3,
                                            ref Double aVaraibleFee4,
                                            ref Double aVaraibleFee5,
                                            ref Double aVaraibleFee6,
                                            ref Double aVaraibleFee7,
                                            ref Double aVaraibleFee8,
                                            ref Double aPrice0,
                                            ref Double aPrice1,
                                            ref Double aPrice2,
                                            ref Double aPrice3,
                                            ref Double aPrice4,
                                            ref Double aPrice5,
                                            ref Double aPrice6,
                                            ref Double aPrice7,
                                            ref Double aPrice8,
                                            ref Double aLevel0,
                                            ref Double aLevel1,
                                            ref Double aLevel2,
                                            ref Double aLevel3,
                                            ref Double aLevel4,
                                            ref Double aLevel5,
                                            ref Double aLevel6,
                                            ref Double aLevel7,
                                            ref byte aHolidayStartMonth0,
                                            ref byte aHolidayStartMonth1,
                                            ref byte aHolidayStartMonth2,
                                            ref byte aHolidayStartMonth3,
                                            ref byte aHolidayStartMonth4,
                                            ref byte aHolidayStartMonth5,
                                            ref byte aHolidayStartMonth6,
                                            ref byte aHolidayStartMonth7,
                                            ref byte aHolidayStartMonth8,
                                            ref byte aHolidayStartMonth9,
                                            ref byte aHolidayStartMonth10,
                                            ref byte aHolidayStartMonth11,
                                            ref byte aHolidayStartMonth12,
                                            ref byte aHolidayStartMonth13,
                                            ref byte aHolidayStartMonth14,
                                            ref byte aHolidayStartMonth15,
                                            ref byte aHolidayStartMonth16,
                                            ref byte aHolidayStartMonth17,
                                            ref byte aHolidayStartMonth18,
                                            ref byte aHolidayStartMonth19,
                                            ref byte aHolidayStartMonth20,
                                            ref byte aHolidayStartMonth21,
                                            ref byte aHolidayStartMonth22,
                                            ref byte aHolidayStartMonth23,
                                            ref byte aHolidayStartMonth24,
                                            ref byte aHolidayStartDay0,
                                            ref byte aHolidayStartDay1,
                                            ref byte aHolidayStartDay2,
                                            ref byte aHolidayStartDay3,
                                            ref byte aHolidayStartDay4,
                                            ref byte aHolidayStartDay5,
                                            ref byte aHolidayStartDay6,
                                            ref byte aHolidayStartDay7,
                                            ref byte aHolidayStartDay8,
                                            ref byte aHolidayStartDay9,
                                            ref byte aHolidayStartDay10,
                                            ref byte aHolidayStartDay11,
                                            ref byte aHolidayStartDay12,
                                            ref byte aHolidayStartDay13,
                                            ref byte aHolidayStartDay14,
                                            ref byte aHolidayStartDay15,
                                            ref byte aHolidayStartDay16,
                                            ref byte aHolidayStartDay17,
                                            ref byte aHolidayStartDay18,
                                            ref byte aHolidayStartDay19,
                                            ref byte aHolidayStartDay20,
                                            ref byte aHolidayStartDay21,
                                            ref byte aHolidayStartDay22,
                                            ref byte aHolidayStartDay23,
                                            ref byte aHolidayStartDay24,
                                            ref byte aHolidayEndDay0,
                                            ref byte aHolidayEndDay1,
                                            ref byte aHolidayEndDay2,
                                            ref byte aHolidayEndDay3,
                                            ref byte aHolidayEndDay4,
                                            ref byte aHolidayEndDay5,
                                            ref byte aHolidayEndDay6,
                                            ref byte aHolidayEndDay7,
                                            ref byte aHolidayEndDay8,
                                            ref byte aHolidayEndDay9,
                                            ref byte aHolidayEndDay10,
                                            ref byte aHolidayEndDay11,
                                            ref byte aHolidayEndDay12,
                                            ref byte aHolidayEndDay13,
                                            ref byte aHolidayEndDay14,
                                            ref byte aHolidayEndDay15,
                                            ref byte aHolidayEndDay16,
                                            ref byte aHolidayEndDay17,
                                            ref byte aHolidayEndDay18,
                                            ref byte aHolidayEndDay19,
                                            ref byte aHolidayEndDay20,
                                            ref byte aHolidayEndDay21,
                                            ref byte aHolidayEndDay22,
                                            ref byte aHolidayEndDay23,
                                            ref byte aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeUserCard(byte aReaderType, UInt16 aAreaNo, bool aOpenCardFlag, bool aLostCardFlag, bool aBitHoliday, bool aBitOverdraftThreshold, bool aBitRemainWaring,
                                            bool aBitStepPar, bool aBitWorkTime, bool aBitWeekEndFri, bool aBitWeekEndSat, bool aBitConsumerType, UInt16 aConsumerType, UInt16 aBuyTimes,
                                            UInt16 aWorkTimeStartHour, UInt16 aWorkTimeStartMin, UInt16 aWorkTimeEndHour, UInt16 aWorkTimeEndMin, UInt16 aChargeMode, UInt32 aConsumerID,
                                            Double aMainCredit, Double aLastCredit, Double aRemainWaring, Double aOverdraftThreshold, Double aFixFee, DateTime aCreditDate, Double aVaraibleFee0,
                                            Double aVaraibleFee1, Double aVaraibleFee2, Double aVaraibleFee3, Double aVaraibleFee4, Double aVaraibleFee5, Double aVaraibleFee6, Double aVaraibleFee7,
                                            Double aVaraibleFee8, Double aPrice0, Double aPrice1, Double aPrice2, Double aPrice3, Double aPrice4, Double aPrice5, Double aPrice6, Double aPrice7,
                                            Double aPrice8, Double aLevel0, Double aLevel1, Double aLevel2, Double aLevel3, Double aLevel4, Double aLevel5, Double aLevel6, Double aLevel7,
                                            UInt16 aHolidayStartMonth0, UInt16 aHolidayStartMonth1, UInt16 aHolidayStartMonth2, UInt16 aHolidayStartMonth3, UInt16 aHolidayStartMonth4, UInt16 aHolidayStartMonth5,
                                            UInt16 aHolidayStartMonth6, UInt16 aHolidayStartMonth7, UInt16 aHolidayStartMonth8, UInt16 aHolidayStartMonth9, UInt16 aHolidayStartMonth10,
                                            UInt16 aHolidayStartMonth11, UInt16 aHolidayStartMonth12, UInt16 aHolidayStartMonth13, UInt16 aHolidayStartMonth14, UInt16 aHolidayStartMonth15,
                                            UInt16 aHolidayStartMonth16, UInt16 aHolidayStartMonth17, UInt16 aHolidayStartMonth18, UInt16 aHolidayStartMonth19, UInt16 aHolidayStartMonth20,
                                            UInt16 aHolidayStartMonth21, UInt16 aHolidayStartMonth22, UInt16 aHolidayStartMonth23, UInt16 aHolidayStartMonth24, UInt16 aHolidayStartDay0,
                                            UInt16 aHolidayStartDay1, UInt16 aHolidayStartDay2, UInt16 aHolidayStartDay3, UInt16 aHolidayStartDay4, UInt16 aHolidayStartDay5, UInt16 aHolidayStartDay6,
                                            UInt16 aHolidayStartDay7, UInt16 aHolidayStartDay8, UInt16 aHolidayStartDay9, UInt16 aHolidayStartDay10, UInt16 aHolidayStartDay11, UInt16 aHolidayStartDay12,
                                            UInt16 aHolidayStartDay13, UInt16 aHolidayStartDay14, UInt16 aHolidayStartDay15, UInt16 aHolidayStartDay16, UInt16 aHolidayStartDay17,
                                            UInt16 aHolidayStartDay18, UInt16 aHolidayStartDay19, UInt16 aHolidayStartDay20, UInt16 aHolidayStartDay21, UInt16 aHolidayStartDay22,
                                            UInt16 aHolidayStartDay23, UInt16 aHolidayStartDay24, UInt16 aHolidayEndDay0, UInt16 aHolidayEndDay1, UInt16 aHolidayEndDay2, UInt16 aHolidayEndDay3,
                                            UInt16 aHolidayEndDay4, UInt16 aHolidayEndDay5, UInt16 aHolidayEndDay6, UInt16 aHolidayEndDay7, UInt16 aHolidayEndDay8, UInt16 aHolidayEndDay9,
                                            UInt16 aHolidayEndDay10, UInt16 aHolidayEndDay11, UInt16 aHolidayEndDay12, UInt16 aHolidayEndDay13, UInt16 aHolidayEndDay14, UInt16 aHolidayEndDay15,
                                            UInt16 aHolidayEndDay16, UInt16 aHolidayEndDay17, UInt16 aHolidayEndDay18, UInt16 aHolidayEndDay19, UInt16 aHolidayEndDay20, UInt16 aHolidayEndDay21,
                                            UInt16 aHolidayEndDay22, UInt16 aHolidayEndDay23, UInt16 aHolidayEndDay24);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ReadUserCardData(byte aReaderType, ref UInt16 aAreaNo, ref bool aOpenCardFlag, ref bool aLostCardFlag, ref bool aBitConsumerType, ref bool aBitHoliday,
                                            ref bool aBitOverdraftThreshold, ref bool aBitRemainWaring, ref bool aBitStepPar, ref bool aBitWorkTime, ref bool aBitWeekEndFri, ref bool aBitWeekEndSat,
                                            ref byte aConsumerType, ref byte aBuyTimes, ref byte aWorkTimeStartHour, ref byte aWorkTimeStartMin, ref byte aWorkTimeEndHour, ref byte aWorkTimeEndMin,
                                            ref byte aChargeMode, ref UInt32 aConsumerID, ref Double aMainCredit, ref Double aLastCredit, ref Double aRemainWaring, ref Double aOverdraftThreshold,
                                            ref Double aFixFee, ref DateTime aCreditDate, ref Double aVaraibleFee0, ref Double aVaraibleFee1, ref Double aVaraibleFee2, ref Double aVaraibleFee3,
                                            ref Double aVaraibleFee4, ref Double aVaraibleFee5, ref Double aVaraibleFee6, ref Double aVaraibleFee7, ref Double aVaraibleFee8, ref Double aPrice0,
                                            ref Double aPrice1, ref Double aPrice2, ref Double aPrice3, ref Double aPrice4, ref Double aPrice5, ref Double aPrice6, ref Double aPrice7,
                                            ref Double aPrice8, ref Double aLevel0, ref Double aLevel1, ref Double aLevel2, ref Double aLevel3, ref Double aLevel4, ref Double aLevel5,
                                            ref Double aLevel6, ref Double aLevel7, ref byte aHolidayStartMonth0, ref byte aHolidayStartMonth1, ref byte aHolidayStartMonth2, ref byte aHolidayStartMonth3, ref byte aHolidayStartMonth4, ref byte aHolidayStartMonth5, ref byte aHolidayStartMonth6, ref byte aHolidayStartMonth7, ref byte aHolidayStartMonth8, ref byte aHolidayStartMonth9, ref byte aHolidayStartMonth10, ref byte aHolidayStartMonth11, ref byte aHolidayStartMonth12, ref byte aHolidayStartMonth13, ref byte aHolidayStartMonth14, ref byte aHolidayStartMonth15, ref byte aHolidayStartMonth16, ref byte aHolidayStartMonth17, ref byte aHolidayStartMonth18, ref byte aHolidayStartMonth19, ref byte aHolidayStartMonth20, ref byte aHolidayStartMonth21, ref byte aHolidayStartMonth22, ref byte aHolidayStartMonth23, ref byte aHolidayStartMonth24, ref byte aHolidayStartDay0, ref byte aHolidayStartDay1, ref byte aHolidayStartDay2, ref byte aHolidayStartDay3,
                                            ref byte aHolidayStartDay4, ref byte aHolidayStartDay5, ref byte aHolidayStartDay6, ref byte aHolidayStartDay7, ref byte aHolidayStartDay8, ref byte aHolidayStartDay9, ref byte aHolidayStartDay10, ref byte aHolidayStartDay11, ref byte aHolidayStartDay12, ref byte aHolidayStartDay13, ref byte aHolidayStartDay14, ref byte aHolidayStartDay15, ref byte aHolidayStartDay16, ref byte aHolidayStartDay17, ref byte aHolidayStartDay18, ref byte aHolidayStartDay19, ref byte aHolidayStartDay20, ref byte aHolidayStartDay21, ref byte aHolidayStartDay22, ref byte aHolidayStartDay23, ref byte aHolidayStartDay24, ref byte aHolidayEndDay0, ref byte aHolidayEndDay1, ref byte aHolidayEndDay2, ref byte aHolidayEndDay3, ref byte aHolidayEndDay4, ref byte aHolidayEndDay5, ref byte aHolidayEndDay6, ref byte aHolidayEndDay7, ref byte aHolidayEndDay8, ref byte aHolidayEndDay9, ref byte aHolidayEndDay10, ref byte aHolidayEndDay11, ref byte aHolidayEndDay12, ref byte aHolidayEndDay13, ref byte aHolidayEndDay14, ref byte aHolidayEndDay15, ref byte aHolidayEndDay16, ref byte aHolidayEndDay17, ref byte aHolidayEndDay18, ref byte aHolidayEndDay19, ref byte aHolidayEndDay20, ref byte aHolidayEndDay21, ref byte aHolidayEndDay22, ref byte aHolidayEndDay23, ref byte aHolidayEndDay24,
                                            ref byte aBuyTimesMeter, ref Double aRemainCredit, ref Double aOverdraftCredit, ref Double aQuantityTotal, ref Double aQuantityTotalNeg, ref Double aConsumedCredit, ref Double aUsedMonthly, ref UInt16 aMeterState,
                                            ref byte aVersionSoft, ref byte aOpenBatteryTimes, ref byte aValveErrorTimes, ref byte aOpenCoverTimes, ref DateTime aOpenCoverDate, ref DateTime aSysTime, ref Double aMonthQuantity0,
                                            ref Double aMonthQuantity1, ref Double aMonthQuantity2, ref Double aMonthQuantity3, ref Double aMonthQuantity4, ref Double aMonthQuantity5, ref Double aMonthQuantity6, ref Double aMonthQuantity7, ref Double aMonthQuantity8, ref Double aMonthQuantity9, ref Double aMonthQuantity10, ref Double aMonthQuantity11);

        [DllImport("SWMultiMifareEGYWMDLL", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MakeSetAreaNoCard(byte aReaderType,
                                            UInt16 aAreaNo,
                                            UInt16 aTimesEffective,
                                            DateTime aStartDate,
                                            DateTime aEndDate);


        [DllImport("SWMultiMifareEGYWMDLLV8", EntryPoint = "ReadMassCheckCardData", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int ReadMassCheckCardDataV8(byte aReaderType,
                                            byte aIndex, ref int aCount,
                                            ref UInt16 aAreaNo,
                                            ref UInt32 aConsumerID,
                                            ref byte aConsumerType,
                                            ref byte aBuyTimes,
                                            ref double aOverdraftThreshold,
                                            ref double aRemainWaring,
                                            ref double aConsumedCredit,
                                            ref double aConsumedCreditMothly,
                                            ref double aOverdraftCredit,
                                            ref double aRemainCredit,
                                            ref double aQuantityTotal,
                                            ref double aQuantityTotalNeg,
                                            ref double aThisMonthAmount,
                                            ref double aThisMonthQuantity,
                                            ref double aMonthQuantity0,
                                            ref double aMonthQuantity1,
                                            ref double aMonthQuantity2,
                                            ref double aMonthQuantity3,
                                            ref double aMonthQuantity4,
                                            ref double aMonthQuantity5,
                                            ref double aMonthQuantity6,
                                            ref double aMonthQuantity7,
                                            ref double aMonthQuantity8,
                                            ref double aMonthQuantity9,
                                            ref double aMonthQuantity10,
                                            ref double aMonthQuantity11,
                                            ref UInt16 aMeterState,
                                            ref bool aBitWeekEndFri,
                                            ref bool aBitWeekEndSat,
                                            ref byte aWorkTimeStartHour,
                                            ref byte aWorkTimeStartMin,
                                            ref byte aWorkTimeEndHour,
                                            ref byte aWorkTimeEndMin,
                                            ref byte aBatErrorTimes,
                                            ref byte aMegnaticTimes,
                                            ref byte aValveErrorTimes,
                                            ref byte aOpenCoverTimes,
                                            out DateTime aOpenCoverDate,
                                            out DateTime aSysTime);

        [DllImport("SWMultiMifareEGYWMDLLV8", EntryPoint = "MakeMassCheckCard", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int MakeMassCheckCardV8(byte aReaderType);
        //=========================================================

        public BaseReader(int index)
        {
            // The index is only stored here. Nothing in this class reads it back, and the reader
            // connections below always open the same port and baud.
            _interfaceIndex = index;
            // Reading the vendor identifier needs a card on the reader at construction time. With
            // no card, the read returns -7 and the type falls to the default case below.
            cardType = ReadVendorIdentifier();
            // Any identifier above 11 is treated as a third-party vendor card. Only 10 and 11 map
            // to the own meter models.
            if (cardType > 11)
            {
                waterCardType = WaterCardType.Water_Tender2020;
            }
            else
            {
                // 10 selects the 0.75 inch model and 11 the 1.25 inch V8 model. Every other value,
                // including the -7 failure code and zero, also ends up as Water_EGRFID.
                switch (cardType)
                {
                    case 10:
                        waterCardType = WaterCardType.Water_EGRFID;
                        break;
                    case 11:
                        waterCardType = WaterCardType.Water_EGRFID_V8_1_25_Inch;
                        break;
                    default:
                        waterCardType = WaterCardType.Water_EGRFID;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the two-byte vendor identifier stored on the card, or -7 if neither location
        /// holds one or any step throws. The first read uses the vendor application and the
        /// fallback uses the meter file, so a card personalised either way is recognised.
        /// </summary>
        public int ReadVendorIdentifier()
        {
            try
            {
                // This is a read-binary APDU (CLA 00, INS B0) for 4 bytes at offset 0 of the
                // selected file. The length matches the 4 bytes written by WriteVendorIdentifier.
                byte[] readCommand = new byte[] { 0x00, 0xB0, 0x00, 0x00, 0x04 };
                byte[] response = ReadVendorIdentifierBinary(readCommand, (byte)readCommand.Length);
                // The first two bytes are read as a little-endian Int16 on the usual x86/x64
                // platform. For example, bytes 0x0B 0x00 give 11.
                short vendorId = BitConverter.ToInt16(new byte[] { response[0], response[1] }, 0);
                // A non-zero value is returned as-is, without range checking. This is how values
                // above 11 reach the Tender2020 branch in the constructor.
                if (vendorId != 0)
                    return vendorId;

                byte pos1, pos2;
                // Offset 26000 splits into P1 = 101 and P2 = 144, because 26000 / 256 = 101
                // remainder 144. It must match the offset used by the "AS" branch of
                // WriteVendorIdentifier.
                GetPositions(26000, out pos1, out pos2);
                byte[] buffer = new byte[4];
                ReadBinary(ref buffer, pos1, pos2, buffer.Length);
                vendorId = BitConverter.ToInt16(new byte[] { buffer[0], buffer[1] }, 0);
                // At the fallback offset, only the two known meter identifiers are accepted. Any
                // other content counts as "no identifier".
                if (vendorId == 10 || vendorId == 11)
                {
                    return vendorId;
                }
                return -7;
            }
            catch (Exception)
            {
                return -7;
            }
        }

        /// <summary>
        /// Sends a read command over a fresh vendor-application connection and always closes that
        /// connection before returning. Status-word failures are not reported; the caller gets the
        /// raw buffer either way.
        /// </summary>
        private static byte[] ReadVendorIdentifierBinary(byte[] commandData, byte len)
        {
            int icdev = ConnectWaterCardVendorReader();
            // The buffer holds the requested data bytes plus the two trailing status-word bytes
            // (SW1 SW2).
            byte[] response = new byte[len + 2];
            byte responseLength = 0;
            short status = dc_pro_command(icdev, (byte)commandData.Length, commandData, ref responseLength, response, 8);
            // A one-byte reply is returned early, before the status-word checks index
            // responseLength - 2.
            if (responseLength == 1)
            {
                dc_exit(icdev);
                return response;
            }
            // The reply counts as successful only when the driver status is 0, the last byte is
            // 0x00 and the byte before it is 0x90, i.e. status word 90 00.
            if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
            {
                dc_exit(icdev);
            }
            dc_exit(icdev);
            return response;
        }

        /// <summary>
        /// Reads lent bytes at the 16-bit offset (pos1 &lt;&lt; 8) | pos2 through the meter reader.
        /// Returns 0 if no exception occurs and -5 otherwise. lent must fit in a byte because it
        /// becomes the APDU Le field.
        /// </summary>
        public static int ReadBinary(ref byte[] Readingbuffer, byte pos1, byte pos2, int lent)
        {
            try
            {
                byte[] readCommand = new byte[] { 0x00, 0xB0, pos1, pos2, (byte)lent };
                byte[] response = excuteCmdRead(readCommand, (byte)lent);
                // Only the data part is copied. The two status-word bytes at the end of the
                // response are dropped, so Readingbuffer must hold at least lent bytes.
                Buffer.BlockCopy(response, 0, Readingbuffer, 0, lent);
                return 0;
            }
            catch
            {
                return -5;
            }
        }

        /// <summary>
        /// Writes len bytes of w at offset (pos1 &lt;&lt; 8) | pos2. Returns 0 on a 90 00 reply, -3
        /// on any other reply, -10 if no meter reader connects, and -7 if an exception is thrown.
        /// </summary>
        public static int WriteBinaryArray(byte[] w, byte pos1, byte pos2, byte len)
        {
            try
            {
                int icdev = ConnectWMReader();
                if (icdev < 0)
                    return -10;

                // This is an update-binary APDU (INS D6). Lc is len, so w must be exactly len
                // bytes long for the command layout to hold.
                byte[] header = new byte[] { 0x00, 0xD6, pos1, pos2, len };
                byte[] command = new byte[len + 5];
                header.CopyTo(command, 0);
                // If w is longer than len, CopyTo throws and the method returns -7. If w is
                // shorter, the trailing data bytes stay zero.
                w.CopyTo(command, 5);

                // responseLength starts at the buffer size, so the driver knows how much room the
                // reply may use.
                byte[] response = new byte[255];
                byte responseLength = (byte)response.Length;
                short status = dc_pro_command(icdev, (byte)command.Length, command, ref responseLength, response, 8);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -3;
                }
                dc_exit(icdev);
                return 0;
            }
            catch
            {
                return -7;
            }
        }

        /// <summary>
        /// Writes four bytes to the card: meterVersionId then companyCode, each as 2 little-endian
        /// bytes. For example, 11 and 0x0102 give 0B 00 02 01. Returns 0 on success, or a negative
        /// code from the connection or write step.
        /// </summary>
        public static int WriteVendorIdentifier(short meterVersionId, string vendorName, ushort companyCode)
        {
            try
            {
                int result = 0;
                byte[] data = BitConverter.GetBytes(meterVersionId).Concat(BitConverter.GetBytes(companyCode)).ToArray();
                // "AS" cards store the identifier in the meter file at offset 26000. All other
                // vendors use offset 0 of the vendor application. ReadVendorIdentifier reads back
                // from these same two places.
                if (vendorName == "AS")
                {
                    byte pos1, pos2;
                    GetPositions(26000, out pos1, out pos2);
                    result = WriteBinaryArray(data, pos1, pos2, (byte)data.Length);
                }
                else
                {
                    int icdev = ConnectWaterCardVendorReader();
                    if (icdev < 0)
                        return -10;
                    // This is an update-binary APDU at offset 0 with Lc = 4, followed by the four
                    // identifier bytes.
                    byte[] writeCommand = new byte[] { 0x00, 0xD6, 0x00, 0x00, 0x04, data[0], data[1], data[2], data[3] };
                    result = WriteIdentifierBinary(writeCommand, icdev);
                    dc_exit(icdev);
                }
                return result;
            }
            catch (Exception)
            {
                return -7;
            }
        }

        /// <summary>
        /// Sends one command on an already open handle. On a failing status word it closes the
        /// handle itself and returns -3. On success it returns the driver status (0) and leaves the
        /// handle open for the caller to close.
        /// </summary>
        private static int WriteIdentifierBinary(byte[] commandData, int icdev)
        {
            byte[] response = new byte[255];
            byte responseLength = (byte)response.Length;
            short status = dc_pro_command(icdev, (byte)commandData.Length, commandData, ref responseLength, response, 8);
            if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
            {
                dc_exit(icdev);
                return -3;
            }
            return status;
        }

        /// <summary>
        /// Opens the reader, activates the card and selects the vendor application and its file.
        /// Returns the device handle (0 or more) on success. Each failing step returns its own
        /// code: -1 init, -2 config, -3 reset, -4 card detect, -5 card reset, -6 application
        /// select, -7 file select, -10 exception. Every failure after dc_init closes the device
        /// first. On success the caller owns the handle and must call dc_exit.
        /// </summary>
        private static int ConnectWaterCardVendorReader()
        {
            try
            {
                char[] serialNumber = new char[128];
                byte responseLength = 0;
                int icdev = dc_init(100, 115200);
                if (icdev < 0)
                {
                    return -1;
                }
                // Card type, RF reset, card detection and card reset must succeed in this order
                // before any APDU can be sent.
                if (dc_config_card(icdev, 0x41) != 0)
                {
                    dc_exit(icdev);
                    return -2;
                }
                if (dc_reset(icdev, 10) != 0)
                {
                    dc_exit(icdev);
                    return -3;
                }
                if (dc_card_double_hex(icdev, 0, serialNumber) != 0)
                {
                    dc_exit(icdev);
                    return -4;
                }
                byte[] resetResponse = new byte[128];
                if (dc_pro_reset(icdev, ref responseLength, resetResponse) != 0)
                {
                    dc_exit(icdev);
                    return -5;
                }

                byte[] selectApplication = new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x07, 0x45, 0x47, 0x59, 0x48, 0x43, 0x57, 0x57 };
                byte[] selectFile = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x57, 0x41 };
                byte[] response = new byte[400];

                // The file can only be selected after its application is selected, so these two
                // commands must stay in this order.
                int status = dc_pro_command(icdev, (byte)selectApplication.Length, selectApplication, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -6;
                }

                // The buffer is cleared between commands so the status-word check cannot see bytes
                // left over from the previous reply.
                Array.Clear(response, 0, response.Length);
                status = dc_pro_command(icdev, (byte)selectFile.Length, selectFile, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -7;
                }
                return icdev;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        /// <summary>
        /// Splits a 16-bit file offset into the APDU P1 (high byte) and P2 (low byte). For example,
        /// 26000 gives pos1 = 101 and pos2 = 144. Inputs above 65535 do not fit in two bytes.
        /// </summary>
        private static void GetPositions(int input, out byte pos1, out byte pos2)
        {
            decimal high = Math.Floor((decimal)input / 256m);
            decimal low = input - high * 256m;
            pos1 = (byte)high;
            pos2 = (byte)low;
        }

        /// <summary>
        /// Same as ReadVendorIdentifierBinary, but it connects through ConnectWMReader, so it reads
        /// from whichever meter file was selected there.
        /// </summary>
        private static byte[] excuteCmdRead(byte[] CommandData, byte len)
        {
            int icdev = ConnectWMReader();
            byte[] response = new byte[len + 2];
            byte responseLength = 0;
            short status = dc_pro_command(icdev, (byte)CommandData.Length, CommandData, ref responseLength, response, 8);
            if (responseLength == 1)
            {
                dc_exit(icdev);
                return response;
            }
            if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
            {
                dc_exit(icdev);
            }
            dc_exit(icdev);
            return response;
        }

        /// <summary>
        /// Tries the water-meter file layout first and the gas-meter layout second, so either card
        /// kind can be read. All failures collapse to -10, which hides the step-specific code. On
        /// success the caller must call dc_exit on the handle.
        /// </summary>
        public static int ConnectWMReader()
        {
            try
            {
                int icdev = ConnectWaterMReader();
                if (icdev < 0)
                    icdev = ConnectGasMReader();
                if (icdev < 0)
                    return -10;
                return icdev;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        /// <summary>
        /// Uses the same activation sequence and error codes as ConnectWaterCardVendorReader, but
        /// selects a different application and file.
        /// </summary>
        private static int ConnectWaterMReader()
        {
            try
            {
                char[] serialNumber = new char[128];
                byte responseLength = 0;
                int icdev = dc_init(100, 115200);
                if (icdev < 0)
                {
                    return -1;
                }
                if (dc_config_card(icdev, 0x41) != 0)
                {
                    dc_exit(icdev);
                    return -2;
                }
                if (dc_reset(icdev, 10) != 0)
                {
                    dc_exit(icdev);
                    return -3;
                }
                if (dc_card_double_hex(icdev, 0, serialNumber) != 0)
                {
                    dc_exit(icdev);
                    return -4;
                }
                byte[] resetResponse = new byte[128];
                if (dc_pro_reset(icdev, ref responseLength, resetResponse) != 0)
                {
                    dc_exit(icdev);
                    return -5;
                }

                byte[] selectApplication = new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x0E, 0x31, 0x50, 0x41, 0x59, 0x2E, 0x53, 0x59, 0x53, 0x2E, 0x44, 0x44, 0x46, 0x30, 0x31, 0x00 };
                byte[] selectFile = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0xEF, 0x01, 0x00 };
                byte[] response = new byte[400];

                int status = dc_pro_command(icdev, (byte)selectApplication.Length, selectApplication, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -6;
                }

                Array.Clear(response, 0, response.Length);
                status = dc_pro_command(icdev, (byte)selectFile.Length, selectFile, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -7;
                }
                return icdev;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        /// <summary>
        /// Selects the master file, then a sub-file, then sends a proprietary class-80 command.
        /// Both the file-select and the last step return -7 on failure.
        /// </summary>
        private static int ConnectGasMReader()
        {
            try
            {
                char[] serialNumber = new char[128];
                byte responseLength = 0;
                int icdev = dc_init(100, 115200);
                if (icdev < 0)
                {
                    return -1;
                }
                if (dc_config_card(icdev, 0x41) != 0)
                {
                    dc_exit(icdev);
                    return -2;
                }
                if (dc_reset(icdev, 10) != 0)
                {
                    dc_exit(icdev);
                    return -3;
                }
                if (dc_card_double_hex(icdev, 0, serialNumber) != 0)
                {
                    dc_exit(icdev);
                    return -4;
                }
                byte[] resetResponse = new byte[128];
                if (dc_pro_reset(icdev, ref responseLength, resetResponse) != 0)
                {
                    dc_exit(icdev);
                    return -5;
                }

                byte[] selectMasterFile = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x3F, 0x00 };
                byte[] selectFile = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x30, 0x40 };
                byte[] initCommand = new byte[] { 0x80, 0x08, 0x00, 0x00, 0x00 };
                byte[] response = new byte[400];

                int status = dc_pro_command(icdev, (byte)selectMasterFile.Length, selectMasterFile, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -6;
                }

                Array.Clear(response, 0, response.Length);
                status = dc_pro_command(icdev, (byte)selectFile.Length, selectFile, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -7;
                }

                Array.Clear(response, 0, response.Length);
                status = dc_pro_command(icdev, (byte)initCommand.Length, initCommand, ref responseLength, response, 7);
                if (!(status == 0 && response[responseLength - 1] == 0x00) || response[responseLength - 2] != 0x90)
                {
                    dc_exit(icdev);
                    return -7;
                }
                return icdev;
            }
            catch (Exception)
            {
                return -10;
            }
        }

        /// <summary>
        /// Fills the serial number, a 600-byte raw buffer and the card type in rc, and returns the
        /// buffer pointer. The pointer comes from the native library, which keeps ownership of it.
        /// </summary>
        public static IntPtr ReadCardBuffer(ref WaterReadCard rc)
        {
            int result = 0;
            ReadCardSN(rc.aReaderType, ref rc.aCardSN);
            rc.BufferReading = ReadBuffer(rc.aReaderType, 0, 600, ref result);
            // The decoders are tried from oldest to newest. Each later one runs only while
            // CardType is still negative, so the first one that recognises the card wins.
            result = GetCardTypeCardTran(rc.aCardSN, rc.BufferReading, ref rc.CardType);
            if (rc.CardType < 0)
                result = GetCardTypeCardTranV8(rc.aCardSN, rc.BufferReading, ref rc.CardType);
            if (rc.CardType < 0)
                result = GetCardType(rc.aReaderType, ref rc.CardType, ref rc.aCardSN);
            return rc.BufferReading;
        }

        /// <summary>
        /// Collects the meter records stored on a mass check card. meterName "11" selects the V8
        /// library, and any other value uses the standard library. Any exception ends the loop and
        /// returns the records gathered so far, possibly none.
        /// </summary>
        public List<WaterReadCard> ReadRetrivalCards(string meterName)
        {
            List<WaterReadCard> cards = new List<WaterReadCard>();
            byte index = 0;
            try
            {
                int status;
                WaterReadCard card = new WaterReadCard();
                ReadCardBuffer(ref card);
                ReadCardSN(card.aReaderType, ref card.aCardSN);
                // In the V8 branch, the record at index 0 only supplies the count and is not added
                // to the list. In the other branch, record 0 is added as well.
                if (meterName == "11")
                {
                    // This branch writes the open-cover count into aOpenBatteryTimes, while the
                    // other branch writes it into aOpenCoverTimes.
                    status = ReadMassCheckCardDataV8(card.aReaderType, index, ref card.aCount, ref card.AreaNo, ref card.aConsumerID, ref card.aConsumerType, ref card.aBuyTimes, ref card.aOverdraftThreshold, ref card.aRemainWaring, ref card.aConsumedCredit, ref card.aConsumedCreditMothly, ref card.aOverdraftCredit, ref card.aRemainCredit, ref card.aQuantityTotal, ref card.aQuantityTotalNeg, ref card.ThisMonthMoney, ref card.ThisMonthQuantity, ref card.MonthQuantity[0], ref card.MonthQuantity[1], ref card.MonthQuantity[2], ref card.MonthQuantity[3], ref card.MonthQuantity[4], ref card.MonthQuantity[5], ref card.MonthQuantity[6], ref card.MonthQuantity[7], ref card.MonthQuantity[8], ref card.MonthQuantity[9], ref card.MonthQuantity[10], ref card.MonthQuantity[11], ref card.aMeterState, ref card.aBitWeekEndFri, ref card.aBitWeekEndSat, ref card.aWorkTimeStartHour, ref card.aWorkTimeStartMin, ref card.aWorkTimeEndHour, ref card.aWorkTimeEndMin, ref card.aBatErrorTimes, ref card.aMegnaticTimes, ref card.aValveErrorTimes, ref card.aOpenBatteryTimes, out card.LastOpenDate, out card.aSysTime);
                    card.QuantityTotal = card.aQuantityTotal;
                    // OADate 0 is the OLE Automation base date. It is used here because neither
                    // mass-check call returns a battery date.
                    card.LastBatteryDate = DateTime.FromOADate(0d);
                    card.ret = (short)status;
                    // The count is copied before the loop because each new card object starts
                    // fresh. The bound therefore stays fixed at the first record's count.
                    int count = card.aCount;
                    // Indexes run 1..count inclusive on a byte, next to the index-0 record read
                    // above.
                    for (index = 1; index <= count; index++)
                    {
                        card = new WaterReadCard();
                        ReadCardBuffer(ref card);
                        ReadCardSN(card.aReaderType, ref card.aCardSN);
                        status = ReadMassCheckCardDataV8(card.aReaderType, index, ref card.aCount, ref card.AreaNo, ref card.aConsumerID, ref card.aConsumerType, ref card.aBuyTimes, ref card.aOverdraftThreshold, ref card.aRemainWaring, ref card.aConsumedCredit, ref card.aConsumedCreditMothly, ref card.aOverdraftCredit, ref card.aRemainCredit, ref card.aQuantityTotal, ref card.aQuantityTotalNeg, ref card.ThisMonthMoney, ref card.ThisMonthQuantity, ref card.MonthQuantity[0], ref card.MonthQuantity[1], ref card.MonthQuantity[2], ref card.MonthQuantity[3], ref card.MonthQuantity[4], ref card.MonthQuantity[5], ref card.MonthQuantity[6], ref card.MonthQuantity[7], ref card.MonthQuantity[8], ref card.MonthQuantity[9], ref card.MonthQuantity[10], ref card.MonthQuantity[11], ref card.aMeterState, ref card.aBitWeekEndFri, ref card.aBitWeekEndSat, ref card.aWorkTimeStartHour, ref card.aWorkTimeStartMin, ref card.aWorkTimeEndHour, ref card.aWorkTimeEndMin, ref card.aBatErrorTimes, ref card.aMegnaticTimes, ref card.aValveErrorTimes, ref card.aOpenBatteryTimes, out card.LastOpenDate, out card.aSysTime);
                        card.QuantityTotal = card.aQuantityTotal;
                        card.LastBatteryDate = DateTime.FromOADate(0d);
                        card.ret = (short)status;
                        cards.Add(card);
                    }
                }
                else
                {
                    status = ReadMassCheckCardData(card.aReaderType, index, ref card.aCount, ref card.AreaNo, ref card.aConsumerID, ref card.aConsumerType, ref card.aBuyTimesMeter, ref card.aOverdraftThreshold, ref card.aRemainWaring, ref card.aConsumedCredit, ref card.aConsumedCreditMothly, ref card.aOverdraftCredit, ref card.aRemainCredit, ref card.aQuantityTotal, ref card.aQuantityTotalNeg, ref card.ThisMonthMoney, ref card.ThisMonthQuantity, ref card.MonthQuantity[0], ref card.MonthQuantity[1], ref card.MonthQuantity[2], ref card.MonthQuantity[3], ref card.MonthQuantity[4], ref card.MonthQuantity[5], ref card.MonthQuantity[6], ref card.MonthQuantity[7], ref card.MonthQuantity[8], ref card.MonthQuantity[9], ref card.MonthQuantity[10], ref card.MonthQuantity[11], ref card.aMeterState, ref card.aBitWeekEndFri, ref card.aBitWeekEndSat, ref card.aWorkTimeStartHour, ref card.aWorkTimeStartMin, ref card.aWorkTimeEndHour, ref card.aWorkTimeEndMin, ref card.aBatErrorTimes, ref card.aMegnaticTimes, ref card.aValveErrorTimes, ref card.aOpenCoverTimes, out card.LastOpenDate, out card.aSysTime);
                    card.QuantityTotal = card.aQuantityTotal;
                    card.LastBatteryDate = DateTime.FromOADate(0d);
                    card.ret = (short)status;
                    cards.Add(card);
                    // Here the bound is re-read from the most recent card on every pass, so each
                    // record's returned count decides whether the loop continues.
                    for (index = 1; index <= card.aCount; index++)
                    {
                        card = new WaterReadCard();
                        ReadCardBuffer(ref card);
                        status = ReadMassCheckCardData(card.aReaderType, index, ref card.aCount, ref card.AreaNo, ref card.aConsumerID, ref card.aConsumerType, ref card.aBuyTimesMeter, ref card.aOverdraftThreshold, ref card.aRemainWaring, ref card.aConsumedCredit, ref card.aConsumedCreditMothly, ref card.aOverdraftCredit, ref card.aRemainCredit, ref card.aQuantityTotal, ref card.aQuantityTotalNeg, ref card.ThisMonthMoney, ref card.ThisMonthQuantity, ref card.MonthQuantity[0], ref card.MonthQuantity[1], ref card.MonthQuantity[2], ref card.MonthQuantity[3], ref card.MonthQuantity[4], ref card.MonthQuantity[5], ref card.MonthQuantity[6], ref card.MonthQuantity[7], ref card.MonthQuantity[8], ref card.MonthQuantity[9], ref card.MonthQuantity[10], ref card.MonthQuantity[11], ref card.aMeterState, ref card.aBitWeekEndFri, ref card.aBitWeekEndSat, ref card.aWorkTimeStartHour, ref card.aWorkTimeStartMin, ref card.aWorkTimeEndHour, ref card.aWorkTimeEndMin, ref card.aBatErrorTimes, ref card.aMegnaticTimes, ref card.aValveErrorTimes, ref card.aOpenCoverTimes, out card.LastOpenDate, out card.aSysTime);
                        card.QuantityTotal = card.aQuantityTotal;
                        card.LastBatteryDate = DateTime.FromOADate(0d);
                        card.ret = (short)status;
                        cards.Add(card);
                    }
                }
            }
            catch (Exception)
            {
            }
            return cards;
        }

        /// <summary>
        /// Returns true only when the native call returns 1. Any other value or an exception gives
        /// false. ReadCardBuffer runs first to obtain the reader type.
        /// </summary>
        public bool MakeMassCheckCard(string meterName)
        {
            int result = 0;
            WaterReadCard card = new WaterReadCard();
            try
            {
                ReadCardBuffer(ref card);
                if (meterName == "11")
                {
                    result = MakeMassCheckCardV8(card.aReaderType);
                }
                else
                {
                    result = MakeMassCheckCard(card.aReaderType);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return result == 1;
        }

        /// <summary>
        /// Returns true only when the native clear call returns 1. Exceptions are not caught here.
        /// </summary>
        public bool ClearCard()
        {
            WaterReadCard card = new WaterReadCard();
            ReadCardBuffer(ref card);
            return ClearCardData(card.aReaderType) == 1;
        }

        /// <summary>
        /// The Description attribute text is the display name for each model. The numeric values
        /// are the ones the constructor assigns from the vendor identifier.
        /// </summary>
        public enum WaterCardType
        {
            Water_Smart = 0,
            Water_RFID = 1,
            [Description("Prirovio 0.75 Inch 20 DN")]
            Water_EGRFID = 2,
            [Description("Prirovio 1.25 Inch 32 DN")]
            Water_EGRFID_V8_1_25_Inch = 3,
            [Description("Vendors cards")]
            Water_Tender2020 = 4,
            V5 = Water_EGRFID,
            V6 = Water_EGRFID_V8_1_25_Inch,
            V7 = Water_Tender2020,
        }
    }
}
