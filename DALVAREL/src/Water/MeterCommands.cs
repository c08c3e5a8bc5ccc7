/*
 * Lists meter command codes; each is written in hexadecimal and fits in one byte. Most members
 * carry a DescriptionAttribute from this namespace holding a decimal number as text, read through
 * reflection. Values rise without repeats but with gaps. No member is zero, so
 * default(MeterCommands) names no command.
 */
using System.ComponentModel;

namespace DALVAREL.Water
{
    /// <summary>
    /// The underlying type is int, but the largest value is 0xFE, so casting any member to byte
    /// keeps it intact; for example, CONFIG_SET_TIME_CONSUM_TEST_ACCURACY becomes 254.
    /// </summary>
    public enum MeterCommands
    {
        /// <summary>
        /// Many members share the description "0", so the text cannot identify a command; mapping
        /// from description back to a member is not one-to-one.
        /// </summary>
        [Description("0")]
         Reset_Meter = 0x01,
         [Description("13")]
         Charge_Money = 0x02,
         /// <summary>
         /// The values skip 3 and 4; casting 3 to MeterCommands still compiles, but it gives an
         /// unnamed value for which Enum.IsDefined returns false.
         /// </summary>
         [Description("48")]
         Tariff_And_Payment_Vacation_Configuration = 0x05,
        [Description("3")]
         Tariff_And_Payment_Friendly_Configuration = 0x06,
         [Description("0")]
         Tariff_And_Payment_Payment_Configuration = 0x07,
         [Description("139")]
         Tariff_And_Payment_Tariff_Configuration = 0x08,
         [Description("85")]
         Tariff_And_Payment_Tax_Configuration = 0x09,
         [Description("2")]
         Tariff_And_Payment_Billing_Period_Configuration = 0x0A,
         [Description("36")]
         Display_Control_Data_Configuration = 0x0B,
         /// <summary>
         /// The values jump from 0x0B to 0x0E, leaving 0x0C and 0x0D unnamed.
         /// </summary>
         [Description("0")]
         MTR_RST_REV_ACC = 0x0E,
         [Description("0")]
         MTR_RST_FLT_ACC = 0x0F,
         [Description("0")]
         MTR_RST_TMP = 0x10,
         [Description("0")]
         MTR_RST_LD_PRF = 0x11,
         [Description("0")]
         MTR_RST_MD = 0x12,
         [Description("0")]
         Maximum_demand_Configuration = 0x15,
         [Description("0")]
         Limiter_Configuration = 0x16,
         [Description("0")]
         Tampers_Configuration = 0x17,
         [Description("0")]
         Operating_point_Configuration = 0x18,
         [Description("0")]
         Begin_Self_Test = 0x19,
         [Description("0")]
         Control_Reset = 0x1A,
         [Description("0")]
         Reset_Tampers_And_Alarms = 0x1B,
        [Description("0")]
         Reset_Event_Log = 0x1C,
         [Description("0")]
         Toggle_Relay = 0x1E,
         [Description("0")]
         ID_Configuration_Set = 0x1F,
         [Description("0")]
         Actions_of_Tampers_and_Alarms_Configuration = 0x20,
         [Description("3")]
         Time_Configuration = 0x21,
         [Description("4")]
         Date_Configuration = 0x22,
         [Description("0")]
         Battery_Configuration = 0x23,
         [Description("0")]
         Magnetic_Interference_Configuration = 0x24,
        [Description("10")]
         RFID_Card_Unique_ID = 0x25,
         /// <summary>
         /// This member has no Description attribute, so reading its DescriptionAttribute through
         /// reflection returns null, unlike its neighbours.
         /// </summary>
         Change_Template_ID = 0x27,
         [Description("0")]
         OverLoadAlarmConfiguration = 0x28,
        [Description("0")]
         IndirectParameters = 0x29,
        [Description("0")]
         EnterOpenRelayMode = 0x2A,
         [Description("0")]
         ExitOpenRelayMode = 0x2B,
         /// <summary>
         /// The values skip 0x2C to 0x2E here; RFID_Card_Client_ID is 47.
         /// </summary>
         [Description("5")]
         RFID_Card_Client_ID = 0x2F,
         [Description("6")]
         RFID_Card_Meter_ID = 0x30,
         [Description("4")]
         RFID_Card_Set_Customer_ID = 0x31,
         [Description("2")]
         RFID_Card_Set_Department_ID = 0x32,
         [Description("8")]
         RFID_Card_Set_OverDraft = 0x33,
         [Description("1")]
         RFID_Card_Set_Grace_Period_Hour = 0x34,
         [Description("1")]
         RFID_Card_Set_Low_Credit_Percentage = 0x35,
         [Description("0")]
         RFID_Card_CheckValve = 0x36,
         [Description("1")]
         RFID_Card_Set_Catagory_Type = 0x37,
         [Description("0")]
         RFID_Card_Reset_Meter_Configuration = 0x38,
         [Description("1")]
         MaxNumberOfMonths = 0x39,
         [Description("2")]
         SetMonthlyDateToCheckValve = 0x3A,
         [Description("64")]
         SetClientPublicKey = 0x3B,
         [Description("64")]
         SetControlPublicKey = 0x3C,

         /// <summary>
         /// End_Hint is 0x65, which is 101, after SetControlPublicKey at 0x3C (60), leaving 0x3D to
         /// 0x64 unnamed.
         /// </summary>
         [Description("0")]
         End_Hint = 0x65,
         [Description("4")]
         SetMeterSerialNumber = 0x66,
         [Description("0")]
         Reset_MeterSerialNumber = 0x67,
         [Description("0")]
         Manual_Date_Configuration = 0x68,

        /// <summary>
        /// The values jump from 0x68 to 0x6C here and skip 0x72 before TariffCalculationType.
        /// </summary>
        [Description ("0")]
        ConfigureActivityType = 0x6C ,
         [Description ("0")]
        ConfigureDebitMoney = 0x6D,
        [Description ("0")]
        RESET_SPECIFIC_TAMPER = 0x71,
        [Description ("0")]
        TariffCalculationType = 0x73,
        [Description ("0")]
        TaxDeductionCalc = 0x74,
        [Description ("0")]
        ZeroConsumptionDeduction = 0x75,
        [Description ("0")]
        SET_CURRENT_CONSUMPTION = 0x76,
        [Description ("0")]
        SET_TOTAL_CONSUMPTION = 0x77,
        [Description ("0")]
        SET_CHARGE_NUM = 0x78,

         /// <summary>
         /// The lowercase hex 0x7b is the same value as 0x7B, which is 123; 0x79 and 0x7A are
         /// unnamed.
         /// </summary>
         [Description("0")]
        ChangeRelayMode = 0x7b,
         [Description("0")]
        GracePeriodConfigruation = 0x7e,
         [Description("0")]
        MaxPowerConfigruationKW = 0x7f,
         [Description("0")]
        ActionMaxPowerConfigruation = 0x80,
         [Description("0")]
        OverLoadInPowerValue = 0x82,
         [Description("0")]
        OverLoadTimeOut = 0x83,
         [Description("0")]
        VacationTime = 0x84,
         [Description("0")]
        VacationPrices = 0x85,
         [Description("0")]
        Tariff_And_Payment_Tax_Consumption_Configuration = 0x86,
         [Description("0")]
        LoadProfilePeriod = 0x89,
         [Description("0")]
        MaxPowerConfigruationAmpere = 0x8A,
        [Description ("0")]
        COMM_SET_TOT_CONSUMPTION_ACTIVE = 0x8C,
        /// <summary>
        /// BEGIN_ACCURACY_TEST is 0x92, which is 146, after COMM_SET_TOT_CONSUMPTION_ACTIVE at 0x8C
        /// (140).
        /// </summary>
        [Description ("0")]
        BEGIN_ACCURACY_TEST = 0x92,
        [Description ("0")]
        Recalculation_Second_Step = 0x93,
        [Description ("0")]
        Set_Total_Reset = 0x96,
         [Description("0")]
        CTRL_SET_CONSUMPTION_ALARM_VALUE = 0x97,
        [Description ("0")]
        CTRL_SET_CONSUMPTION_GRACE_AFTER_RECALC = 0x98,
        [Description ("0")]
        CTRL_SET_CONSUMPTION_ALARM_ACTION = 0x99,

        [Description ("0")]
        CTRL_SET_DAYS_ALARM_VALUE = 0x9A,
        [Description ("0")]
        WAITING_TARIFF_RECALC_W_KW = 0x9B,
        [Description ("0")]
        InductivePF = 0x9C,
        [Description ("0")]
        TRF_SET_MONEY_BALANCE = 0x9D,

        /// <summary>
        /// SET_TECH_ID is 0xA8, which is 168; nothing between 0x9E and 0xA7 is named.
        /// </summary>
        [Description ("0")]
        SET_TECH_ID = 0xA8,

        [Description ("0")]
        Software_Version = 0xB1,
        /// <summary>
        /// Loan_Configuration_Set carries description "14", one of the few nonzero texts among the
        /// later codes.
        /// </summary>
        [Description ("14")]
        Loan_Configuration_Set = 0xB2,
        [Description ("0")]
        SET_RECLAC_FLAGS_CMD = 0xB6,
        [Description ("0")]
        SET_FUTURE_RECLAC_FLAGS_CMD = 0xB7,
        [Description ("0")]
        CONFIG_SET_DISPLAY_SCREEN = 0xBB,
        [Description ("0")]
        CONFIG_SET_DURATION_MINUTES_TEST_RELAY = 0xBC,
        [Description ("0")]
        CONFIG_RESET_CONSUMPTION_ERR_CONTACTOR = 0xBD,
        [Description ("0")]
        CONFIG_RESET_COUNT_TIME_DATE_CHANGE = 0xBE,

        /// <summary>
        /// SET_12_BH_RECORD is 0xBF, which is 191; the values from 0xBB to 0xC2 run without gaps.
        /// </summary>
        [Description("0")]
        SET_12_BH_RECORD  =  0xBF,
        [Description("0")]
        CONFIG_CUST_SERV_CAL_TYP = 0xC0 ,
        [Description("0")]
        CONFIG_STATE_OF_RESET_OVR_LOAD_COUNTER = 0xC1 ,
        [Description("0")]
        SET_FRIENDLY_CONSUMPTION = 0xC2 ,
        /// <summary>
        /// SET_CURRENT_BPH_INDEX is 0xC4, so 0xC3 is unnamed.
        /// </summary>
        [Description("0")]
        SET_CURRENT_BPH_INDEX = 0xC4 ,
        [Description("0")]
        SET_NOT_MAKE_NEW_BILLING_WITH_NEW_DATE_CFG = 0xC5 ,
        [Description("0")]
        SET_MAKE_PREV_12MONTH_RECALC_CFG = 0xC6 ,

         /// <summary>
         /// At 0xFE, which is 254, this is the highest code; any new member must stay at or below
         /// 0xFF to keep fitting in a byte.
         /// </summary>
         [Description("0")]
        CONFIG_SET_TIME_CONSUM_TEST_ACCURACY = 0xfe ,
    }
}
