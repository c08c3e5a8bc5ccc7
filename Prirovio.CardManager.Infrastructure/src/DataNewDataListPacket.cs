/*
 * Models a meter's data-list header: a timestamp, firmware version, template ID, five feature
 * words split into flags and small fields, per-log record counts and a serial number. An instance
 * comes from one of three sources: defaults, a meter model (which sets model-specific feature
 * values and stamps the current RTC time), or a received byte array parsed at fixed offsets.
 * Parsing reads the endian flag at offset 4 first and then uses that byte order for the multi-byte
 * counters and the serial, while the feature words are always read big-endian. The meter type and
 * the profile-records cap come from the metering word before the firmware number is checked
 * against that type. CheckDataNewDataListPacket is a static test of the raw array's size and
 * header and does not build an instance.
 */
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Core.Models.PacketModels;
using System;

namespace Prirovio.CardManager.Infrastructure
{
    /// <summary>
    /// Each property is a plain wrapper over a private field except CTRL_SUPER_CAP,
    /// CTRL_BTRY_NON_CHG and CTRL_BTRY_CHG, which are computed from the BTRY_SEL bits. Any field
    /// can therefore be changed after construction with no re-encoding or cross-check.
    /// </summary>
    public class DataNewDataListPacket : MeterDataPacket
    {
        #region Properties

        /// <summary>
        /// False unless a byte-array constructor parsed a numeric firmware version and
        /// GeneralUtility.MeterContainsNewFirmware returned true for the meter type and that number
        /// under the STS protocol.
        /// </summary>
        public bool IsNewFirmware { get { return isNewFW; } set { isNewFW = value; } }

        /// <summary>
        /// Meter Type
        /// </summary>
        public MeterModelCode MeterType { get { return meterType; } set { meterType = value; } }

        /// <summary>
        /// The Firmware Version
        /// </summary>
        public string FirmwareVersion { get { return firmwareVersion; } set { firmwareVersion = value; } }

        /// <summary>
        /// The Firmware Version converted to integer
        /// </summary>
        public int FirmwareVersionNumber { get { return firmwareVersionNumber; } set { firmwareVersionNumber = value; } }

        /// <summary>
        /// Data Endian
        /// </summary>
        public EndianTypes EndianType { get { return endianType; } set { endianType = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte Minute { get { return minute; } set { minute = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte Hour { get { return hour; } set { hour = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte Day { get { return day; } set { day = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte Month { get { return month; } set { month = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte Year { get { return year; } set { year = value; } }

        /// <summary>
        /// 2 bytes
        /// </summary>
        public ushort TemplateID { get { return templateID; } set { templateID = value; } }

        // [0] TARIFF_SYS
        public bool TARIFF_SYS { get { return _TARIFF_SYS; } set { _TARIFF_SYS = value; } }

        // [1] TRF_BP_HISTORY
        public bool TRF_BP_HISTORY { get { return _TRF_BP_HISTORY; } set { _TRF_BP_HISTORY = value; } }

        // [2] TRF_USE_MD_KW
        public bool TRF_USE_MD_KW { get { return _TRF_USE_MD_KW; } set { _TRF_USE_MD_KW = value; } }

        // [3] TRF_USE_MD_KVA
        public bool TRF_USE_MD_KVA { get { return _TRF_USE_MD_KVA; } set { _TRF_USE_MD_KVA = value; } }

        // [4] TRF_USE_MD_A
        public bool TRF_USE_MD_A { get { return _TRF_USE_MD_A; } set { _TRF_USE_MD_A = value; } }

        // [5] PAYMENT_SYS
        public bool PAYMENT_SYS { get { return _PAYMENT_SYS; } set { _PAYMENT_SYS = value; } }

        // [6] PYMT_TAX
        public bool PYMT_TAX { get { return _PYMT_TAX; } set { _PYMT_TAX = value; } }

        // [7] PYMT_FRNDLY
        public bool PYMT_FRNDLY { get { return _PYMT_FRNDLY; } set { _PYMT_FRNDLY = value; } }

        // [8] PYMT_VACATION_TRF
        public bool PYMT_VACATION_TRF { get { return _PYMT_VACATION_TRF; } set { _PYMT_VACATION_TRF = value; } }

        // [9] PYMT_MONY_TRANS
        public bool PYMT_MONY_TRANS { get { return _PYMT_MONY_TRANS; } set { _PYMT_MONY_TRANS = value; } }

        // [10] PYMT_LOW_TWO_LVL
        public bool PYMT_LOW_TWO_LVL { get { return _PYMT_LOW_TWO_LVL; } set { _PYMT_LOW_TWO_LVL = value; } }

        // [0] MTR_TYPE_FETUR
        public byte MTR_TYPE_FETUR { get { return _MTR_TYPE_FETUR; } set { _MTR_TYPE_FETUR = value; } }

        // [1] MTR_REACTIVE_FETUR
        public bool MTR_REACTIVE_FETUR { get { return _MTR_REACTIVE_FETUR; } set { _MTR_REACTIVE_FETUR = value; } }

        // [2] MTR_RVS_TMPR_FETUR
        public bool MTR_RVS_TMPR_FETUR { get { return _MTR_RVS_TMPR_FETUR; } set { _MTR_RVS_TMPR_FETUR = value; } }

        // [3] MTR_ERTH_TMPR_FETUR
        public bool MTR_ERTH_TMPR_FETUR { get { return _MTR_ERTH_TMPR_FETUR; } set { _MTR_ERTH_TMPR_FETUR = value; } }

        // [4] MTR_MIS_POT_TMPR_FETUR
        public bool MTR_MIS_POT_TMPR_FETUR { get { return _MTR_MIS_POT_TMPR_FETUR; } set { _MTR_MIS_POT_TMPR_FETUR = value; } }

        // [5] MTR_LOAD_PROFILE_FETUR
        public bool MTR_LOAD_PROFILE_FETUR { get { return _MTR_LOAD_PROFILE_FETUR; } set { _MTR_LOAD_PROFILE_FETUR = value; } }

        // [6] MTR_ENABLE_LMT_FETUR
        public bool MTR_ENABLE_LMT_FETUR { get { return _MTR_ENABLE_LMT_FETUR; } set { _MTR_ENABLE_LMT_FETUR = value; } }

        // [7] MTR_PH_SEQ_TMPR
        public bool MTR_PH_SEQ_TMPR { get { return _MTR_PH_SEQ_TMPR; } set { _MTR_PH_SEQ_TMPR = value; } }

        // [8:11] MTR_DRV_CODE_FETUR
        public byte MTR_DRV_CODE_FETUR { get { return _MTR_DRV_CODE_FETUR; } set { _MTR_DRV_CODE_FETUR = value; } }

        // [12:13] MTR_NUM_OF_CH
        public byte MTR_NUM_OF_CH { get { return _MTR_NUM_OF_CH; } set { _MTR_NUM_OF_CH = value; } }

        // [14] MTR_INDIRECT
        public bool MTR_INDIRECT { get { return _MTR_INDIRECT; } set { _MTR_INDIRECT = value; } }

        // [2:0] BTRY_SEL
        public bool BTRY_SEL0 { get { return _BTRY_SEL0; } set { _BTRY_SEL0 = value; } }

        /// <summary>
        /// BTRY_SEL1 and BTRY_SEL2 are bits 1 and 2 of the control word. Together with BTRY_SEL0
        /// they form the three-bit battery selector that the computed battery properties read.
        /// </summary>
        public bool BTRY_SEL1 { get { return _BTRY_SEL1; } set { _BTRY_SEL1 = value; } }

        /// <summary>
        /// With the initial values (SEL0 true, SEL1 and SEL2 false) the selector is 001, so
        /// CTRL_BTRY_NON_CHG is true and the other two are false. Selector codes 011 and 100
        /// through 111 make all three computed properties false.
        /// </summary>
        public bool BTRY_SEL2 { get { return _BTRY_SEL2; } set { _BTRY_SEL2 = value; } }

        // [3] CTRL_MGNT_SW
        public bool CTRL_MGNT_SW { get { return _CTRL_MGNT_SW; } set { _CTRL_MGNT_SW = value; } }

        // [4] CTRL_ACTIONS
        public bool CTRL_ACTIONS { get { return _CTRL_ACTIONS; } set { _CTRL_ACTIONS = value; } }

        // [5] CTRL_EVNT_LOG
        public bool CTRL_EVNT_LOG { get { return _CTRL_EVNT_LOG; } set { _CTRL_EVNT_LOG = value; } }

        // [6] CTRL_CFG_METER_LOG
        public bool CTRL_CFG_METER_LOG { get { return _CTRL_CFG_METER_LOG; } set { _CTRL_CFG_METER_LOG = value; } }

        // [7] CTRL_MD_SW
        public bool CTRL_MD_SW { get { return _CTRL_MD_SW; } set { _CTRL_MD_SW = value; } }

        // [2:0] "000"
        public bool CTRL_SUPER_CAP { get { return !BTRY_SEL0 && !BTRY_SEL1 && !BTRY_SEL2; } }

        // [2:0] "001"
        public bool CTRL_BTRY_NON_CHG { get { return BTRY_SEL0 && !BTRY_SEL1 && !BTRY_SEL2; } }

        // [2:0] "010"
        public bool CTRL_BTRY_CHG { get { return !BTRY_SEL0 && BTRY_SEL1 && !BTRY_SEL2; } }

        // [8] CTRL_CVR_SW
        public bool CTRL_CVR_SW { get { return _CTRL_CVR_SW; } set { _CTRL_CVR_SW = value; } }

        // [9] CTRL_TRMNL_SW
        public bool CTRL_TRMNL_SW { get { return _CTRL_TRMNL_SW; } set { _CTRL_TRMNL_SW = value; } }

        // [10] CTRL_UP_SW
        public bool CTRL_UP_SW { get { return _CTRL_UP_SW; } set { _CTRL_UP_SW = value; } }

        // [11] CTRL_DN_SW
        public bool CTRL_DN_SW { get { return _CTRL_DN_SW; } set { _CTRL_DN_SW = value; } }

        // [12] CTRL_TMPR_LED
        public bool CTRL_TMPR_LED { get { return _CTRL_TMPR_LED; } set { _CTRL_TMPR_LED = value; } }

        // [13] CTRL_LOW_CRDT_LED
        public bool CTRL_LOW_CRDT_LED { get { return _CTRL_LOW_CRDT_LED; } set { _CTRL_LOW_CRDT_LED = value; } }

        // [14] CTRL_RLY
        public bool CTRL_RLY { get { return _CTRL_RLY; } set { _CTRL_RLY = value; } }

        // [15] CTRL_BZR
        public bool CTRL_BZR { get { return _CTRL_BZR; } set { _CTRL_BZR = value; } }

        // [16] CTRL_ALRM_ICON
        public bool CTRL_ALRM_ICON { get { return _CTRL_ALRM_ICON; } set { _CTRL_ALRM_ICON = value; } }

        // [17] CTRL_RTC
        public bool CTRL_RTC { get { return _CTRL_RTC; } set { _CTRL_RTC = value; } }

        // [18] CTRL_MGNT_SENSOR
        public bool CTRL_MGNT_SENSOR { get { return _CTRL_MGNT_SENSOR; } set { _CTRL_MGNT_SENSOR = value; } }

        // [19] CTRL_GPRS_MODULE_CVR_SW
        public bool CTRL_GPRS_MODULE_CVR_SW { get { return _CTRL_GPRS_MODULE_CVR_SW; } set { _CTRL_GPRS_MODULE_CVR_SW = value; } }

        // [20] CTRL_ENCLOSURE_COVER_OPEN
        public bool CTRL_ENCLOSURE_COVER_OPEN { get { return _CTRL_ENCLOSURE_COVER_OPEN; } set { _CTRL_ENCLOSURE_COVER_OPEN = value; } }

        // [0] ScreenOrder
        public byte ScreenOrder { get { return screenOrder; } set { screenOrder = value; } }

        // [1:3] Lcd
        public byte Lcd { get { return lcd; } set { lcd = value; } }

        // [0] RFID_FEATURE
        public bool RFID_FEATURE { get { return _RFID_FEATURE; } set { _RFID_FEATURE = value; } }

        // [1] PredefinedCards
        public bool PredefinedCards { get { return _PredefinedCards; } set { _PredefinedCards = value; } }
        /// <summary>
        /// PostdefinedCards and CardType are bits 2 and 3 of the communication word, and both start
        /// as false.
        /// </summary>
        public bool PostdefinedCards { get { return _PostdefinedCards; } set { _PostdefinedCards = value; } }
        public bool CardType { get { return _CardType; } set { _CardType = value; } }

        /// <summary>
        /// Bit 8 of the communication word. Bits 4 to 7 of that word are not read into any
        /// property.
        /// </summary>
        public bool GPRS_FEATURE { get { return _GPRS_FEATURE; } set { _GPRS_FEATURE = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte BphRecords { get { return bphRecords; } set { bphRecords = value; } }

        /// <summary>
        /// 2 bytes
        /// </summary>
        public ushort EventRecords { get { return eventRecords; } set { eventRecords = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte MoneyTransactionRecords { get { return moneyTransactionRecords; } set { moneyTransactionRecords = value; } }

        /// <summary>
        /// 2 bytes
        /// </summary>
        public ushort ProfileRecords { get { return profileRecords; } set { profileRecords = value; } }

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte ConfigureMeterRecords { get { return configureMeterRecords; } set { configureMeterRecords = value; } }

        /// <summary>
        /// 4 bytes
        /// </summary>
        public uint MeterSerialNumber { get { return meterSerialNumber; } set { meterSerialNumber = value; } }
        #endregion


        #region Members
        private bool isNewFW = false;
        /// <summary>
        /// Starts as little-endian. That is the order in effect for the one-byte read of the endian
        /// flag itself. After the flag is read, 0 selects big-endian and any other value selects
        /// little-endian for the later multi-byte counters.
        /// </summary>
        private EndianTypes endianType = EndianTypes.LittleEndian;
        /// <summary>
        /// The exact total array length CheckDataNewDataListPacket accepts. Any other length fails
        /// before the base validity check runs.
        /// </summary>
        public const int PacketSize = 53;
        public const int MainMeterDataSize = 44;

        /// <summary>
        /// Per-packet record caps exposed to callers. Only MaxProfileRecordsPerPacket varies by
        /// meter, so it is a mutable instance field and not a constant.
        /// </summary>
        public const int MaxBphRecordsPerPacket = 31;
        public const int MaxEventRecordsPerPacket = 24;
        public const int MaxMoneyTransactionRecordsPerPacket = 20;
        /// <summary>
        /// Starts at 34 and is reset by every constructor except the parameterless one. It becomes
        /// 34 (the configure-meter cap) for the ABU family or metering type bit 1, and 17
        /// otherwise.
        /// </summary>
        public int MaxProfileRecordsPerPacket = 34;
        public const int MaxConfigureMeterRecordsPerPacket = 34;

        /// <summary>
        /// [5] 0 - 59
        /// </summary>
        private byte minute;
        /// <summary>
        /// The offsets below index the whole array given to the base constructor: endian flag at 4,
        /// minute to year at 5 to 9, firmware text at 10 to 15, template ID at 16 to 17, feature
        /// words at 18 to 35, record counts at 37 to 43, and serial number at 44 to 47. Byte 36 is
        /// not read.
        /// </summary>
        private const int EndianTypeIndex = 4;
        private const int EndianTypeLength = 1;

        /// <summary>
        /// [6] 0 - 23
        /// </summary>
        private byte hour;
        /// <summary>
        /// The time fields are stored as raw bytes. Neither parsing constructor checks them against
        /// the ranges given in the field summaries.
        /// </summary>
        private const int MinuteIndex = 5;
        private const int MinuteLength = 1;

        /// <summary>
        /// [7] 1 - 31
        /// </summary>
        private byte day;
        private const int HourIndex = 6;
        private const int HourLength = 1;

        /// <summary>
        /// [8] 1 - 12
        /// </summary>
        private byte month;
        private const int DayIndex = 7;
        private const int DayLength = 1;

        /// <summary>
        /// [9] 0 - 99
        /// </summary>
        private byte year;
        private const int MonthIndex = 8;
        private const int MonthLength = 1;

        #region Template Version (IC Card Table)
        /// <summary>
        /// Firmware Version
        /// </summary>
        private string firmwareVersion;

        /// <summary>
        /// Firmware versio number
        /// </summary>
        private int firmwareVersionNumber;

        /// <summary>
        /// Kept by the parameterless and model constructors. The single-argument parsing
        /// constructor replaces it from the metering word, and the two-argument one replaces it
        /// with its argument.
        /// </summary>
        private Core.Enums.Meter.MeterModelCode meterType = Core.Enums.Meter.MeterModelCode.ABU;

        /// <summary>
        /// [10-15] 6 bytes
        /// </summary>
        private const int YearIndex = 9;
        private const int YearLength = 1;
        /// <summary>
        /// Six bytes are turned into text by GeneralUtility.ConvertBytesToString. The two-argument
        /// parsing constructor keeps only the first four characters.
        /// </summary>
        private const int FW_VersionIndex = 10;
        private const int FW_VersionLength = 6;

        /// <summary>
        /// [16-17] 2 bytes
        /// </summary>
        private ushort templateID;
        /// <summary>
        /// Read with the packet's decoded byte order, unlike the feature words that follow.
        /// </summary>
        private const int TemplateIDIndex = 16;
        private const int TemplateIDLength = 2;

        /// <summary>
        /// [18-21] 4 bytes
        /// </summary>
        private const int TariffAndPaymentFeaturesIndex = 18;
        /// <summary>
        /// Each feature word is read as one unsigned value in big-endian order whatever the endian
        /// flag says, then split into single-bit flags or short bit fields.
        /// </summary>
        private const int TariffAndPaymentFeaturesLength = 4;

        /// <summary>
        /// [22-25] 4 bytes
        /// </summary>
        private const int MeteringFeaturesIndex = 22;
        /// <summary>
        /// Metering word layout: bit 0 is the type, bits 1 to 7 are flags, bits 8 to 11 are the
        /// drive code, bits 12 to 13 are the channel count and bit 14 is the indirect flag.
        /// </summary>
        private const int MeteringFeaturesLength = 4;

        /// <summary>
        /// [26-29] 4 bytes
        /// </summary>
        private const int ControlFeaturesIndex = 26;
        /// <summary>
        /// The control word uses bits 0 to 20. Bits 0 to 2 hold the battery selector and each bit
        /// from 3 to 20 is one flag.
        /// </summary>
        private const int ControlFeaturesLength = 4;

        /// <summary>
        /// [30-31] 2 bytes
        /// </summary>
        private const int DisplayFeaturesIndex = 30;
        /// <summary>
        /// Two-byte display word. Bit 0 gives the screen order and the LCD value comes from the
        /// bits above it.
        /// </summary>
        private const int DisplayFeaturesLength = 2;

        /// <summary>
        /// [32-35] 4 bytes
        /// </summary>
        private const int CommunicationFeaturesIndex = 32;
        /// <summary>
        /// Four-byte communication word, of which only bits 0 to 3 and bit 8 are read.
        /// </summary>
        private const int CommunicationFeaturesLength = 4;
        #endregion Template Version (IC Card Table)

        #region Memory Status Values
        /// <summary>
        /// 1 byte
        /// </summary>
        private byte bphRecords;
        /// <summary>
        /// Record counts take one or two bytes each. Only the two-byte ones (events at 38, profiles
        /// at 41) can be affected by the decoded byte order.
        /// </summary>
        private const int BphRecordsIndex = 37;
        private const int BphRecordsLength = 1;

        /// <summary>
        /// 2 bytes
        /// </summary>
        private ushort eventRecords;
        private const int EventRecordsIndex = 38;
        private const int EventRecordsLength = 2;

        /// <summary>
        /// 1 byte
        /// </summary>
        private byte moneyTransactionRecords;
        private const int MoneyTransactionRecordsIndex = 40;
        private const int MoneyTransactionRecordsLength = 1;

        /// <summary>
        /// 2 bytes
        /// </summary>
        private ushort profileRecords;
        private const int ProfileRecordsIndex = 41;
        private const int ProfileRecordsLength = 2;

        /// <summary>
        /// 1 byte
        /// </summary>
        private byte configureMeterRecords;
        private const int ConfigureMeterRecordsIndex = 43;
        private const int ConfigureMeterRecordsLength = 1;

        /// <summary>
        /// Four-byte serial, read as a uint with the decoded byte order. It is the last value read,
        /// so it keeps its zero default if any earlier read throws.
        /// </summary>
        private const int MeterSerialNumberIndex = 44;
        private const int MeterSerialNumberLength = 4;

        /// <summary>
        /// 4 bytes
        /// </summary>
        private uint meterSerialNumber;

        /// <summary>
        /// Feature defaults. The parameterless constructor keeps them all and the model constructor
        /// overwrites some. A byte-array constructor replaces a word's flags only if parsing
        /// reaches that word without an exception.
        /// </summary>
        private bool _TARIFF_SYS = true;
        private bool _TRF_BP_HISTORY = true;
        private bool _TRF_USE_MD_KW = true;
        private bool _TRF_USE_MD_KVA = true;
        private bool _TRF_USE_MD_A = true;
        private bool _PAYMENT_SYS = true;
        private bool _PYMT_TAX = true;
        private bool _PYMT_FRNDLY = true;
        private bool _PYMT_VACATION_TRF = true;
        private bool _PYMT_MONY_TRANS = true;
        private bool _PYMT_LOW_TWO_LVL = true;
        /// <summary>
        /// Type value 1 is what the parsing constructors map to ABU handling and the 34-record
        /// profile cap.
        /// </summary>
        private byte _MTR_TYPE_FETUR = 0x01;
        private bool _MTR_REACTIVE_FETUR = false;
        private bool _MTR_RVS_TMPR_FETUR = true;
        private bool _MTR_ERTH_TMPR_FETUR = true;
        private bool _MTR_MIS_POT_TMPR_FETUR = false;
        private bool _MTR_LOAD_PROFILE_FETUR = true;
        private bool _MTR_ENABLE_LMT_FETUR = true;
        private bool _MTR_PH_SEQ_TMPR = false;
        /// <summary>
        /// 0x0F is the largest value the four-bit drive-code field (bits 8 to 11) can hold.
        /// </summary>
        private byte _MTR_DRV_CODE_FETUR = 0x0F;
        private byte _MTR_NUM_OF_CH = 0;
        private bool _MTR_INDIRECT = false;
        private bool _BTRY_SEL0 = true;
        private bool _BTRY_SEL1 = false;
        private bool _BTRY_SEL2 = false;
        private bool _CTRL_MGNT_SW = true;
        private bool _CTRL_ACTIONS = true;
        private bool _CTRL_EVNT_LOG = true;
        private bool _CTRL_CFG_METER_LOG = true;
        private bool _CTRL_MD_SW = true;
        private bool _CTRL_CVR_SW = true;
        private bool _CTRL_TRMNL_SW =  true;
        private bool _CTRL_UP_SW = true;
        private bool _CTRL_DN_SW = true;
        private bool _CTRL_TMPR_LED = true;
        private bool _CTRL_LOW_CRDT_LED = true;
        private bool _CTRL_RLY = true;
        private bool _CTRL_BZR = true;
        private bool _CTRL_ALRM_ICON = true;
        private bool _CTRL_RTC = true;
        private bool _CTRL_MGNT_SENSOR = false;
        private bool _CTRL_GPRS_MODULE_CVR_SW = false;
        private bool _CTRL_ENCLOSURE_COVER_OPEN = false;
        /// <summary>
        /// screenOrder is 0 or 1. When parsed, lcd holds the masked display bits without shifting.
        /// </summary>
        private byte screenOrder = 0;
        private byte lcd = 0;
        private bool _RFID_FEATURE = true;
        private bool _PredefinedCards = false;
        private bool _PostdefinedCards = false;
        private bool _CardType = false;
        private bool _GPRS_FEATURE = false;
        #endregion

        #endregion


        #region Constructors
        /// <summary>
        /// Leaves every field at its initializer: ABU type, little-endian, the default feature
        /// flags and a zero timestamp. No packet bytes are given to the base.
        /// </summary>
        public DataNewDataListPacket() : base(null)
        {
        }

        /// <summary>
        /// Sets model-specific byte order, metering flags, LCD value and profile cap, then stamps
        /// the current time from GeneralUtility.GetRTCDateTime. No bytes are parsed.
        /// </summary>
        public DataNewDataListPacket(MeterModelCode MeterModelCode) : base(null)
        {
            switch (MeterModelCode)
            {
                // The ABU family is the only little-endian group here. It is also the only one
                // with type 1, two channels, drive code 0x0F and LCD value 0, and it leaves the
                // GPRS-module cover flag at its false default.
                case MeterModelCode.ABU:
                case MeterModelCode.ABUL:
                case MeterModelCode.ABUA12:
                    _MTR_TYPE_FETUR = 1;
                    endianType = EndianTypes.LittleEndian;
                    _MTR_PH_SEQ_TMPR = false;
                    _MTR_MIS_POT_TMPR_FETUR = false;
                    _MTR_REACTIVE_FETUR = false;
                    _MTR_INDIRECT = false;
                    _MTR_NUM_OF_CH = 2;
                    _MTR_DRV_CODE_FETUR = 0x0F;
                    lcd = 0;
                    // Reusing the configure-meter constant sets the ABU profile cap to 34, the
                    // same value the parsing constructors choose for type bit 1.
                    MaxProfileRecordsPerPacket = MaxConfigureMeterRecordsPerPacket;
                    break;

                // NDM and NDMA12 set the same values as the default branch, except that the
                // indirect flag stays false.
                case MeterModelCode.NDM:
                case MeterModelCode.NDMA12:
                    _MTR_TYPE_FETUR = 0;
                    endianType = EndianTypes.BigEndian;
                    _CTRL_GPRS_MODULE_CVR_SW = true;
                    _MTR_PH_SEQ_TMPR = true;
                    _MTR_MIS_POT_TMPR_FETUR = true;
                    _MTR_REACTIVE_FETUR = true;
                    _MTR_INDIRECT = false;
                    _MTR_NUM_OF_CH = 3;
                    _MTR_DRV_CODE_FETUR = 14;
                    lcd = 2;
                    // Non-ABU models get 17 profile records per packet, half the ABU cap.
                    MaxProfileRecordsPerPacket = 17;
                    break;

                // Every other model code falls here and is set up as an indirect, three-channel,
                // big-endian meter.
                default:
                    _MTR_TYPE_FETUR = 0;
                    endianType = EndianTypes.BigEndian;
                    _CTRL_GPRS_MODULE_CVR_SW = true;
                    _MTR_PH_SEQ_TMPR = true;
                    _MTR_MIS_POT_TMPR_FETUR = true;
                    _MTR_REACTIVE_FETUR = true;
                    _MTR_INDIRECT = true;
                    _MTR_NUM_OF_CH = 3;
                    _MTR_DRV_CODE_FETUR = 14;
                    lcd = 2;
                    MaxProfileRecordsPerPacket = 17;
                    break;

            }
            // Only minute, hour, day, month and year are taken from the RTC value. Seconds are not
            // stored.
            var currentDateTime = GeneralUtility.GetRTCDateTime();
            minute = (byte)currentDateTime.Minute;
            hour = (byte)currentDateTime.Hour;
            day = (byte)currentDateTime.Day;
            month = (byte)currentDateTime.Month;
            // The year is stored as the count of years past 2000 in one byte, so year 2000 + n is
            // stored as n. The byte cast wraps any result outside 0 to 255.
            year = (byte)(currentDateTime.Year - 2000);
        }

        /// <summary>
        /// Parses a received packet, and the same array is passed to the base first. Any exception
        /// in the body is caught and ignored. Fields read before the failing step keep their parsed
        /// values and later ones keep their defaults.
        /// </summary>
        public DataNewDataListPacket(byte[] PacketArray) : base(PacketArray)
        {
            try
            {
                // The endian flag is a single byte, read while endianType still holds its
                // little-endian initial value. It must be decoded before any multi-byte counter
                // below, because those reads use the result.
                uint Endiann = GeneralUtility.ReadFromByteArray(PacketArray, EndianTypeIndex, EndianTypeLength, EndianType);
                // For example, a flag byte of 0x00 gives BigEndian, and 0x01 or 0xFF gives
                // LittleEndian.
                endianType = Endiann == 0x00 ? EndianTypes.BigEndian : EndianTypes.LittleEndian;

                minute = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MinuteIndex, MinuteLength, EndianType);
                hour = (byte)GeneralUtility.ReadFromByteArray(PacketArray, HourIndex, HourLength, EndianType);
                day = (byte)GeneralUtility.ReadFromByteArray(PacketArray, DayIndex, DayLength, EndianType);
                month = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MonthIndex, MonthLength, EndianType);
                year = (byte)GeneralUtility.ReadFromByteArray(PacketArray, YearIndex, YearLength, EndianType);
                // The firmware text is only stored at this point. Its number is parsed further
                // down, after the meter type is known.
                firmwareVersion = GeneralUtility.ConvertBytesToString(PacketArray, FW_VersionIndex, FW_VersionLength);

                templateID = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, TemplateIDIndex, TemplateIDLength, EndianType);

                // Every flag uses the same bit test: mask with 2^n and compare with zero. For
                // example, a word of 0x21 sets _TARIFF_SYS (bit 0) and _PAYMENT_SYS (bit 5) and
                // clears bits 1 to 4 and 6 to 10.
                uint tariffAndPaymentFeatures = GeneralUtility.ReadFromByteArray(PacketArray, TariffAndPaymentFeaturesIndex, TariffAndPaymentFeaturesLength, EndianTypes.BigEndian);
                _TARIFF_SYS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _TRF_BP_HISTORY = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_KW = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_KVA = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_A = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _PAYMENT_SYS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _PYMT_TAX = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _PYMT_FRNDLY = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                _PYMT_VACATION_TRF = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;
                _PYMT_MONY_TRANS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 9))) == 0 ? 0 : 1) == 1;
                // Bit 10 is the last bit read from this word. Higher bits are ignored.
                _PYMT_LOW_TWO_LVL = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 10))) == 0 ? 0 : 1) == 1;

                uint meteringFeatures = GeneralUtility.ReadFromByteArray(PacketArray, MeteringFeaturesIndex, MeteringFeaturesLength, EndianTypes.BigEndian);
                // Bit 0 alone, so the stored byte is 0 or 1.
                _MTR_TYPE_FETUR = (byte)(((meteringFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1));
                // Type bit 1 gives ABU and 0 gives NDM. A type-0 meter can be refined to NDML
                // below once the indirect bit is read.
                meterType = (_MTR_TYPE_FETUR == 1) ? MeterModelCode.ABU : MeterModelCode.NDM;
                if (_MTR_TYPE_FETUR == 1)
                    MaxProfileRecordsPerPacket = MaxConfigureMeterRecordsPerPacket;
                else
                    MaxProfileRecordsPerPacket = 17;
                _MTR_REACTIVE_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _MTR_RVS_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _MTR_ERTH_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _MTR_MIS_POT_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _MTR_LOAD_PROFILE_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _MTR_ENABLE_LMT_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _MTR_PH_SEQ_TMPR = ((meteringFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                // Mask 0x0F00, then shift right by 8, which gives a value from 0 to 15. A word of
                // 0x0E00 gives 14, the value the model constructor uses for NDM.
                _MTR_DRV_CODE_FETUR = (byte)((meteringFeatures & (int)(Math.Pow(2, 8) + Math.Pow(2, 9) + Math.Pow(2, 10) + Math.Pow(2, 11))) >> 8);
                // Bits 12 and 13 are masked and shifted down by 12 to give the two-bit value,
                // so a word with both bits set gives 3. The model constructor stores 2 or 3
                // directly.
                _MTR_NUM_OF_CH = (byte)((meteringFeatures & (int)(Math.Pow(2, 12) + Math.Pow(2, 13))) >> 12);
                _MTR_INDIRECT = ((meteringFeatures & (int)(Math.Pow(2, 14))) == 0 ? 0 : 1) == 1;
                // Only type-0 meters are refined: the indirect bit turns NDM into NDML. A type-1
                // meter stays ABU whatever bit 14 says.
                if (_MTR_TYPE_FETUR != 1)
                {
                    meterType = _MTR_INDIRECT ? Core.Enums.Meter.MeterModelCode.NDML : meterType;
                }

                // This block runs after meterType is final because the new-firmware lookup takes
                // it. Moving it earlier would check against the initial ABU type.
                if (!string.IsNullOrEmpty(firmwareVersion))
                {
                    try
                    {
                        firmwareVersionNumber = 0;
                        // Parses the digits after the first '.': for text "V1.023" that is "023",
                        // giving 23. With no '.', IndexOf returns -1 and the whole text is parsed.
                        // A failed parse leaves firmwareVersionNumber at 0 and isNewFW false.
                        var successful = int.TryParse(firmwareVersion.Substring(firmwareVersion.IndexOf('.') + 1), out firmwareVersionNumber);
                        if (successful)
                        {
                            //Check new firmware
                            isNewFW = GeneralUtility.MeterContainsNewFirmware(meterType, FirmwareVersionNumber, Core.Enums.Meter.MeterProtocolsEnum.STS);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Bits 0 to 2 fill the battery selector. For a word of 0x02 only BTRY_SEL1 is set,
                // so CTRL_BTRY_CHG is true and the other two computed properties are false.
                uint controlFeatures = GeneralUtility.ReadFromByteArray(PacketArray, ControlFeaturesIndex, ControlFeaturesLength, EndianTypes.BigEndian);
                _BTRY_SEL0 = ((controlFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _BTRY_SEL1 = ((controlFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _BTRY_SEL2 = ((controlFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _CTRL_MGNT_SW = ((controlFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _CTRL_ACTIONS = ((controlFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _CTRL_EVNT_LOG = ((controlFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _CTRL_CFG_METER_LOG = ((controlFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _CTRL_MD_SW = ((controlFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                _CTRL_CVR_SW = ((controlFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;
                _CTRL_TRMNL_SW = ((controlFeatures & (int)(Math.Pow(2, 9))) == 0 ? 0 : 1) == 1;
                _CTRL_UP_SW = ((controlFeatures & (int)(Math.Pow(2, 10))) == 0 ? 0 : 1) == 1;
                _CTRL_DN_SW = ((controlFeatures & (int)(Math.Pow(2, 11))) == 0 ? 0 : 1) == 1;
                _CTRL_TMPR_LED = ((controlFeatures & (int)(Math.Pow(2, 12))) == 0 ? 0 : 1) == 1;
                _CTRL_LOW_CRDT_LED = ((controlFeatures & (int)(Math.Pow(2, 13))) == 0 ? 0 : 1) == 1;
                _CTRL_RLY = ((controlFeatures & (int)(Math.Pow(2, 14))) == 0 ? 0 : 1) == 1;
                _CTRL_BZR = ((controlFeatures & (int)(Math.Pow(2, 15))) == 0 ? 0 : 1) == 1;
                _CTRL_ALRM_ICON = ((controlFeatures & (int)(Math.Pow(2, 16))) == 0 ? 0 : 1) == 1;
                _CTRL_RTC = ((controlFeatures & (int)(Math.Pow(2, 17))) == 0 ? 0 : 1) == 1;
                _CTRL_MGNT_SENSOR = ((controlFeatures & (int)(Math.Pow(2, 18))) == 0 ? 0 : 1) == 1;
                _CTRL_GPRS_MODULE_CVR_SW = ((controlFeatures & (int)(Math.Pow(2, 19))) == 0 ? 0 : 1) == 1;
                _CTRL_ENCLOSURE_COVER_OPEN = ((controlFeatures & (int)(Math.Pow(2, 20))) == 0 ? 0 : 1) == 1;

                // The two-byte word is cast to ushort. After the byte casts below, only its low
                // bits reach screenOrder and lcd.
                ushort displayFeatures = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, DisplayFeaturesIndex, DisplayFeaturesLength, EndianTypes.BigEndian);
                screenOrder = (byte)((displayFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1);
                // The LCD bits are masked but not shifted, so bits 1 to 3 keep their positions.
                // For example, a display word of 0x0005 gives screenOrder 1 and lcd 4.
                lcd = (byte)((displayFeatures & (int)(Math.Pow(2, 1) + Math.Pow(2, 2) + Math.Pow(2, 3) + Math.Pow(2, 11))));


                // Only bits 0 to 3 and bit 8 of this word become flags.
                uint communicationFeatures = GeneralUtility.ReadFromByteArray(PacketArray, CommunicationFeaturesIndex, CommunicationFeaturesLength, EndianTypes.BigEndian);
                _RFID_FEATURE = ((communicationFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _PredefinedCards = ((communicationFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _PostdefinedCards = ((communicationFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _CardType = ((communicationFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _GPRS_FEATURE = ((communicationFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;                

                // Counts and the serial use the decoded endianType. Only the two-byte event and
                // profile counts and the four-byte serial can depend on that order.
                bphRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, BphRecordsIndex, BphRecordsLength, EndianType);
                eventRecords = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, EventRecordsIndex, EventRecordsLength, EndianType);
                moneyTransactionRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MoneyTransactionRecordsIndex, MoneyTransactionRecordsLength, EndianType);
                profileRecords = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, ProfileRecordsIndex, ProfileRecordsLength, EndianType);
                configureMeterRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, ConfigureMeterRecordsIndex, ConfigureMeterRecordsLength, EndianType);

                meterSerialNumber = GeneralUtility.ReadFromByteArray(PacketArray, MeterSerialNumberIndex, MeterSerialNumberLength, EndianType);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Parses like the single-argument constructor, with two differences: it takes the meter
        /// type from the caller instead of deriving it, and it cuts and parses the firmware text
        /// differently. Exceptions are swallowed in the same way.
        /// </summary>
        public DataNewDataListPacket(byte[] PacketArray, MeterModelCode additionalInfoMeterType) : base(PacketArray)
        {
            try
            {
                // Set first so that the new-firmware check below uses the caller's type. The
                // metering bits still set the profile cap but never change meterType here.
                meterType = additionalInfoMeterType;

                uint Endiann = GeneralUtility.ReadFromByteArray(PacketArray, EndianTypeIndex, EndianTypeLength, EndianType);
                endianType = Endiann == 0x00 ? EndianTypes.BigEndian : EndianTypes.LittleEndian;

                minute = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MinuteIndex, MinuteLength, EndianType);
                hour = (byte)GeneralUtility.ReadFromByteArray(PacketArray, HourIndex, HourLength, EndianType);
                day = (byte)GeneralUtility.ReadFromByteArray(PacketArray, DayIndex, DayLength, EndianType);
                month = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MonthIndex, MonthLength, EndianType);
                year = (byte)GeneralUtility.ReadFromByteArray(PacketArray, YearIndex, YearLength, EndianType);
                // Keeps only the first four characters. Substring throws if the text is shorter
                // than four; the outer catch absorbs that and every later field keeps its default.
                firmwareVersion = GeneralUtility.ConvertBytesToString(PacketArray, FW_VersionIndex, FW_VersionLength).Substring(0, 4);

                templateID = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, TemplateIDIndex, TemplateIDLength, EndianType);

                uint tariffAndPaymentFeatures = GeneralUtility.ReadFromByteArray(PacketArray, TariffAndPaymentFeaturesIndex, TariffAndPaymentFeaturesLength, EndianTypes.BigEndian);
                _TARIFF_SYS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _TRF_BP_HISTORY = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_KW = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_KVA = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _TRF_USE_MD_A = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _PAYMENT_SYS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _PYMT_TAX = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _PYMT_FRNDLY = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                _PYMT_VACATION_TRF = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;
                _PYMT_MONY_TRANS = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 9))) == 0 ? 0 : 1) == 1;
                _PYMT_LOW_TWO_LVL = ((tariffAndPaymentFeatures & (int)(Math.Pow(2, 10))) == 0 ? 0 : 1) == 1;

                uint meteringFeatures = GeneralUtility.ReadFromByteArray(PacketArray, MeteringFeaturesIndex, MeteringFeaturesLength, EndianTypes.BigEndian);
                _MTR_TYPE_FETUR = (byte)(((meteringFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1));
                // The same 34-or-17 rule as the other parsing constructor, driven by the packet's
                // type bit and not by additionalInfoMeterType.
                if (_MTR_TYPE_FETUR == 1)
                    MaxProfileRecordsPerPacket = MaxConfigureMeterRecordsPerPacket;
                else
                    MaxProfileRecordsPerPacket = 17;
                _MTR_REACTIVE_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _MTR_RVS_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _MTR_ERTH_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _MTR_MIS_POT_TMPR_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _MTR_LOAD_PROFILE_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _MTR_ENABLE_LMT_FETUR = ((meteringFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _MTR_PH_SEQ_TMPR = ((meteringFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                _MTR_DRV_CODE_FETUR = (byte)((meteringFeatures & (int)(Math.Pow(2, 8) + Math.Pow(2, 9) + Math.Pow(2, 10) + Math.Pow(2, 11))) >> 8);
                _MTR_NUM_OF_CH = (byte)((meteringFeatures & (int)(Math.Pow(2, 12) + Math.Pow(2, 13))) >> 12);
                _MTR_INDIRECT = ((meteringFeatures & (int)(Math.Pow(2, 14))) == 0 ? 0 : 1) == 1;

                if (!string.IsNullOrEmpty(firmwareVersion))
                {
                    try
                    {
                        firmwareVersionNumber = 0;
                        // Parses the digits after the first 'v', so text "v123" gives 123. Text
                        // without a 'v' is parsed whole because IndexOf returns -1. A failed parse
                        // leaves 0 and isNewFW false.
                        var successful = int.TryParse(firmwareVersion.Substring(firmwareVersion.IndexOf('v') + 1), out firmwareVersionNumber);
                        if (successful)
                        {
                            //Check new firmware
                            isNewFW = GeneralUtility.MeterContainsNewFirmware(meterType, FirmwareVersionNumber, Core.Enums.Meter.MeterProtocolsEnum.STS);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                
                // From here on, the control, display, communication, record-count and serial
                // decoding matches the single-argument constructor step for step.
                uint controlFeatures = GeneralUtility.ReadFromByteArray(PacketArray, ControlFeaturesIndex, ControlFeaturesLength, EndianTypes.BigEndian);
                _BTRY_SEL0 = ((controlFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _BTRY_SEL1 = ((controlFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _BTRY_SEL2 = ((controlFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _CTRL_MGNT_SW = ((controlFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _CTRL_ACTIONS = ((controlFeatures & (int)(Math.Pow(2, 4))) == 0 ? 0 : 1) == 1;
                _CTRL_EVNT_LOG = ((controlFeatures & (int)(Math.Pow(2, 5))) == 0 ? 0 : 1) == 1;
                _CTRL_CFG_METER_LOG = ((controlFeatures & (int)(Math.Pow(2, 6))) == 0 ? 0 : 1) == 1;
                _CTRL_MD_SW = ((controlFeatures & (int)(Math.Pow(2, 7))) == 0 ? 0 : 1) == 1;
                _CTRL_CVR_SW = ((controlFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;
                _CTRL_TRMNL_SW = ((controlFeatures & (int)(Math.Pow(2, 9))) == 0 ? 0 : 1) == 1;
                _CTRL_UP_SW = ((controlFeatures & (int)(Math.Pow(2, 10))) == 0 ? 0 : 1) == 1;
                _CTRL_DN_SW = ((controlFeatures & (int)(Math.Pow(2, 11))) == 0 ? 0 : 1) == 1;
                _CTRL_TMPR_LED = ((controlFeatures & (int)(Math.Pow(2, 12))) == 0 ? 0 : 1) == 1;
                _CTRL_LOW_CRDT_LED = ((controlFeatures & (int)(Math.Pow(2, 13))) == 0 ? 0 : 1) == 1;
                _CTRL_RLY = ((controlFeatures & (int)(Math.Pow(2, 14))) == 0 ? 0 : 1) == 1;
                _CTRL_BZR = ((controlFeatures & (int)(Math.Pow(2, 15))) == 0 ? 0 : 1) == 1;
                _CTRL_ALRM_ICON = ((controlFeatures & (int)(Math.Pow(2, 16))) == 0 ? 0 : 1) == 1;
                _CTRL_RTC = ((controlFeatures & (int)(Math.Pow(2, 17))) == 0 ? 0 : 1) == 1;
                _CTRL_MGNT_SENSOR = ((controlFeatures & (int)(Math.Pow(2, 18))) == 0 ? 0 : 1) == 1;
                _CTRL_GPRS_MODULE_CVR_SW = ((controlFeatures & (int)(Math.Pow(2, 19))) == 0 ? 0 : 1) == 1;
                _CTRL_ENCLOSURE_COVER_OPEN = ((controlFeatures & (int)(Math.Pow(2, 20))) == 0 ? 0 : 1) == 1;

                ushort displayFeatures = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, DisplayFeaturesIndex, DisplayFeaturesLength, EndianTypes.BigEndian);
                screenOrder = (byte)((displayFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1);
                lcd = (byte)((displayFeatures & (int)(Math.Pow(2, 1) + Math.Pow(2, 2) + Math.Pow(2, 3) + Math.Pow(2, 11))));

                uint communicationFeatures = GeneralUtility.ReadFromByteArray(PacketArray, CommunicationFeaturesIndex, CommunicationFeaturesLength, EndianTypes.BigEndian);
                _RFID_FEATURE = ((communicationFeatures & (int)(Math.Pow(2, 0))) == 0 ? 0 : 1) == 1;
                _PredefinedCards = ((communicationFeatures & (int)(Math.Pow(2, 1))) == 0 ? 0 : 1) == 1;
                _PostdefinedCards = ((communicationFeatures & (int)(Math.Pow(2, 2))) == 0 ? 0 : 1) == 1;
                _CardType = ((communicationFeatures & (int)(Math.Pow(2, 3))) == 0 ? 0 : 1) == 1;
                _GPRS_FEATURE = ((communicationFeatures & (int)(Math.Pow(2, 8))) == 0 ? 0 : 1) == 1;                

                bphRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, BphRecordsIndex, BphRecordsLength, EndianType);
                eventRecords = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, EventRecordsIndex, EventRecordsLength, EndianType);
                moneyTransactionRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, MoneyTransactionRecordsIndex, MoneyTransactionRecordsLength, EndianType);
                profileRecords = (ushort)GeneralUtility.ReadFromByteArray(PacketArray, ProfileRecordsIndex, ProfileRecordsLength, EndianType);
                configureMeterRecords = (byte)GeneralUtility.ReadFromByteArray(PacketArray, ConfigureMeterRecordsIndex, ConfigureMeterRecordsLength, EndianType);

                meterSerialNumber = GeneralUtility.ReadFromByteArray(PacketArray, MeterSerialNumberIndex, MeterSerialNumberLength, EndianType);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion


        #region Functions

        /// <summary>
        /// Checks only size and header; no feature bits or counters are inspected. PacketContnt
        /// must not be null, since its Length is read first.
        /// </summary>
        public static bool CheckDataNewDataListPacket(byte[] PacketContnt)
        {
            // The array must be exactly 53 bytes. Shorter or longer arrays fail here before the
            // base checks run.
            if (PacketContnt.Length != PacketSize) return false;

            // The base validity check runs only after the size matches.
            if (!MeterDataPacket.IsValidMeterDataPacket(PacketContnt)) return false;

            // The base class extracts the data block, and its first two bytes form a length
            // prefix.
            byte[] whatIsReceived = MeterDataPacket.GetMeterDataPacketDataBlock(PacketContnt);
            // 2 is PacketLength , 30 is displayFeaturesIndex
            int len = (whatIsReceived[0] | whatIsReceived[1] << 8);
            // The prefix is read low byte first: bytes 0x2C 0x00 give 44, so the block must then
            // be exactly 44 bytes long.
            if (len != whatIsReceived.Length) return false;

            // The third block byte must equal 30, the value of DisplayFeaturesIndex used here as
            // an expected constant.
            if (whatIsReceived[2] != DisplayFeaturesIndex) return false;

            // Returns true only when the size, base validity, length prefix and byte-2 value all
            // match.
            return true;
        }

        #endregion
    }
}
