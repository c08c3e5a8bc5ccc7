/*
 * Gives a name to each numeric command code of the meter's function table and attaches to most
 * members a numeric string through DescriptionAttribute, which other code can read by reflection.
 * The enum value and the attribute text are separate numbers: Charge_Money is code 0x02 while its
 * text is "13". Members are listed in ascending code order with no repeated code, so ToString on
 * any listed value yields exactly one name. Codes are sparse, so Enum.IsDefined is true only for
 * the listed values, and casting any other byte gives an unnamed value.
 */
namespace Template1.Water
{
    /// <summary>
    /// The underlying type is int, yet every code lies between 0x01 and 0xFE, so each fits in one
    /// byte. No member has value zero, so default(MeterCommands) has no name.
    /// </summary>
    public enum MeterCommands
    {
        //This enum lists All of the MODBUS Function Table
        //function cmd codes
        [System.ComponentModel.Description("0")]
        Reset_Meter = 0x01,
        /// <summary>
        /// The text "13" is not the code 0x02, so a lookup by description text is a different
        /// lookup from one by code.
        /// </summary>
        [System.ComponentModel.Description("13")]
        Charge_Money = 0x02,
        [System.ComponentModel.Description("48")]
        Tariff_And_Payment_Vacation_Configuration = 0x05,
        [System.ComponentModel.Description("3")]
        Tariff_And_Payment_Friendly_Configuration = 0x06,
        /// <summary>
        /// Description texts repeat: "0" is attached to dozens of members, as here, so reading a
        /// member back from its text cannot pick out a single member.
        /// </summary>
        [System.ComponentModel.Description("0")]
        Tariff_And_Payment_Payment_Configuration = 0x07,
        /// <summary>
        /// 0x08 is decimal 8, and "139" is the largest description text in the enum.
        /// </summary>
        [System.ComponentModel.Description("139")]
        Tariff_And_Payment_Tariff_Configuration = 0x08,
        [System.ComponentModel.Description("85")]
        Tariff_And_Payment_Tax_Configuration = 0x09,
        /// <summary>
        /// 0x0A is decimal 10. After 0x0B the codes jump to 0x0E, so 0x0C and 0x0D have no member.
        /// </summary>
        [System.ComponentModel.Description("2")]
        Tariff_And_Payment_Billing_Period_Configuration = 0x0A,
        [System.ComponentModel.Description("36")]
        Display_Control_Data_Configuration = 0x0B,
        [System.ComponentModel.Description("0")]
        MTR_RST_REV_ACC = 0x0E,
        [System.ComponentModel.Description("0")]
        MTR_RST_FLT_ACC = 0x0F,
        [System.ComponentModel.Description("0")]
        MTR_RST_TMP = 0x10,
        [System.ComponentModel.Description("0")]
        MTR_RST_LD_PRF = 0x11,
        [System.ComponentModel.Description("0")]
        MTR_RST_MD = 0x12,

        /// <summary>
        /// Codes 0x13 and 0x14 have no member, and the list resumes here at 0x15 (decimal 21).
        /// </summary>
        [System.ComponentModel.Description("0")]
        Maximum_demand_Configuration = 0x15,
        [System.ComponentModel.Description("0")]
        Limiter_Configuration = 0x16,
        [System.ComponentModel.Description("0")]
        Tampers_Configuration = 0x17,
        [System.ComponentModel.Description("0")]
        Operating_point_Configuration = 0x18,
        [System.ComponentModel.Description("0")]
        Begin_Self_Test = 0x19,
        [System.ComponentModel.Description("0")]
        Control_Reset = 0x1A,
        [System.ComponentModel.Description("0")]
        Reset_Tampers_And_Alarms = 0x1B,
        [System.ComponentModel.Description("0")]
        Reset_Event_Log = 0x1C,
        /// <summary>
        /// 0x1D is skipped, so the codes run 0x1C and then 0x1E.
        /// </summary>
        [System.ComponentModel.Description("0")]
        Toggle_Relay = 0x1E,
        [System.ComponentModel.Description("0")]
        ID_Configuration_Set = 0x1F,
        [System.ComponentModel.Description("0")]
        Actions_of_Tampers_and_Alarms_Configuration = 0x20,
        [System.ComponentModel.Description("3")]
        Time_Configuration = 0x21,
        [System.ComponentModel.Description("4")]
        Date_Configuration = 0x22,
        [System.ComponentModel.Description("0")]
        Battery_Configuration = 0x23,
        [System.ComponentModel.Description("0")]
        Magnetic_Interference_Configuration = 0x24,
        [System.ComponentModel.Description("10")]
        RFID_Card_Unique_ID = 0x25,
        /// <summary>
        /// This member has no Description attribute, so GetCustomAttribute returns null for it and
        /// code that reads the text must handle that case. Code 0x26 just before it has no member.
        /// </summary>
        Change_Template_ID = 0x27,
        [System.ComponentModel.Description("0")]
        OverLoadAlarmConfiguration = 0x28,
        [System.ComponentModel.Description("0")]
        IndirectParameters = 0x29,
        [System.ComponentModel.Description("0")]
        EnterOpenRelayMode = 0x2A,
        [System.ComponentModel.Description("0")]
        ExitOpenRelayMode = 0x2B,
        /// <summary>
        /// 0x2F is decimal 47, and 0x2C to 0x2E are unassigned. From here to 0x3A the codes run
        /// without a gap.
        /// </summary>
        [System.ComponentModel.Description("5")]
        RFID_Card_Client_ID = 0x2F,
        [System.ComponentModel.Description("6")]
        RFID_Card_Meter_ID = 0x30,
        [System.ComponentModel.Description("4")]
        RFID_Card_Set_Customer_ID = 0x31,       //By this command the meter recieve & Save the Department ID & Customer ID
        [System.ComponentModel.Description("2")]
        RFID_Card_Set_Department_ID = 0x32,
        [System.ComponentModel.Description("8")]
        RFID_Card_Set_OverDraft = 0x33,         // day, month, year
        [System.ComponentModel.Description("1")]
        RFID_Card_Set_Grace_Period_Hour = 0x34,
        [System.ComponentModel.Description("1")]
        RFID_Card_Set_Low_Credit_Percentage = 0x35,
        [System.ComponentModel.Description("0")]
        RFID_Card_CheckValve = 0x36,
        [System.ComponentModel.Description("1")]
        RFID_Card_Set_Catagory_Type = 0x37,
        [System.ComponentModel.Description("0")]
        RFID_Card_Reset_Meter_Configuration = 0x38,
        [System.ComponentModel.Description("1")]
        MaxNumberOfMonths = 0x39,
        [System.ComponentModel.Description("2")]
        SetMonthlyDateToCheckValve = 0x3A,
        /// <summary>
        /// After 0x3A the codes jump to 0x65 (decimal 101), so 0x3B to 0x64 have no member.
        /// </summary>
        [System.ComponentModel.Description("0")]
        End_Hint = 0x65,
        [System.ComponentModel.Description("4")]
        SetMeterSerialNumber = 0x66,
        [System.ComponentModel.Description("0")]
        Reset_MeterSerialNumber = 0x67,
        [System.ComponentModel.Description("0")]
        Manual_Date_Configuration = 0x68,
        /// <summary>
        /// The hex digit is lower case here, which C# reads the same as upper case, so the value is
        /// 108.
        /// </summary>
        [System.ComponentModel.Description("0")]
        ConfigureActivityType = 0x6c,
        [System.ComponentModel.Description("0")]
        ConfigureDebitMoney = 0x6D,
        [System.ComponentModel.Description("0")]
        RESET_SPECIFIC_TAMPER = 0x71,
        [System.ComponentModel.Description("0")]
        TariffCalculationType = 0x73,
        [System.ComponentModel.Description("0")]
        TaxDeductionCalc = 0x74,
        [System.ComponentModel.Description("0")]
        ZeroConsumptionDeduction = 0x75,
        [System.ComponentModel.Description("0")]
        SET_CURRENT_CONSUMPTION = 0x76,
        [System.ComponentModel.Description("0")]
        SET_TOTAL_CONSUMPTION = 0x77,
        [System.ComponentModel.Description("0")]
        SET_CHARGE_NUM = 0x78,
        /// <summary>
        /// 0x7B is decimal 123. Codes 0x79, 0x7A, 0x7C and 0x7D have no member.
        /// </summary>
        [System.ComponentModel.Description("0")]
        ChangeRelayMode = 0x7B,
        [System.ComponentModel.Description("0")]
        GracePeriodConfigruation = 0x7E,
        [System.ComponentModel.Description("0")]
        MaxPowerConfigruationKW = 0x7F,
        [System.ComponentModel.Description("0")]
        ActionMaxPowerConfigruation = 0x80,
        [System.ComponentModel.Description("0")]
        OverLoadInPowerValue = 0x82,
        [System.ComponentModel.Description("0")]
        OverLoadTimeOut = 0x83,
        [System.ComponentModel.Description("0")]
        VacationTime = 0x84,
        [System.ComponentModel.Description("0")]
        VacationPrices = 0x85,
        [System.ComponentModel.Description("0")]
        Tariff_And_Payment_Tax_Consumption_Configuration = 0x86,
        [System.ComponentModel.Description("0")]
        LoadProfilePeriod = 0x89,
        [System.ComponentModel.Description("0")]
        MaxPowerConfigruationAmpere = 0x8A,
        [System.ComponentModel.Description("0")]
        COMM_SET_TOT_CONSUMPTION_ACTIVE = 0x8C,
        [System.ComponentModel.Description("0")]
        BEGIN_ACCURACY_TEST = 0x92, // 146
        [System.ComponentModel.Description("0")]
        Recalculation_Second_Step = 0x93, //147
        [System.ComponentModel.Description("0")]
        Set_Total_Reset = 0x96,   // 150
        [System.ComponentModel.Description("0")]
        CTRL_SET_CONSUMPTION_ALARM_VALUE = 0x97,
        [System.ComponentModel.Description("0")]
        CTRL_SET_CONSUMPTION_GRACE_AFTER_RECALC = 0x98,
        [System.ComponentModel.Description("0")]
        CTRL_SET_CONSUMPTION_ALARM_ACTION = 0x99,
        [System.ComponentModel.Description("0")]
        CTRL_SET_DAYS_ALARM_VALUE = 0x9A,
        [System.ComponentModel.Description("0")]
        WAITING_TARIFF_RECALC_W_KW = 0x9B,
        [System.ComponentModel.Description("0")]
        InductivePF = 0x9C,
        [System.ComponentModel.Description("0")]
        TRF_SET_MONEY_BALANCE = 0x9D,
        /// <summary>
        /// The list jumps from 0x9D (157) to 0xA8, so the ten codes 0x9E to 0xA7 have no member.
        /// </summary>
        [System.ComponentModel.Description("0")]
        SET_TECH_ID = 0xA8,  // 168
        /// <summary>
        /// 0xB1 is decimal 177. Between 0xA8 and 0xB6 only this member and Loan_Configuration_Set
        /// (0xB2) are listed.
        /// </summary>
        [System.ComponentModel.Description("0")]
        Software_Version = 0xB1,
        [System.ComponentModel.Description("14")]
        Loan_Configuration_Set = 0xB2,
        [System.ComponentModel.Description("0")]
        SET_RECLAC_FLAGS_CMD = 0xB6, // 182
        [System.ComponentModel.Description("0")]
        SET_FUTURE_RECLAC_FLAGS_CMD = 0xB7, //183
        [System.ComponentModel.Description("0")]
        CONFIG_SET_DISPLAY_SCREEN = 0xBB, // 187
        [System.ComponentModel.Description("0")]
        CONFIG_SET_DURATION_MINUTES_TEST_RELAY = 0xBC,  // 188
        [System.ComponentModel.Description("0")]
        CONFIG_RESET_CONSUMPTION_ERR_CONTACTOR = 0xBD,   // 189
        [System.ComponentModel.Description("0")]
        CONFIG_RESET_COUNT_TIME_DATE_CHANGE = 0xBE,   // 190
        [System.ComponentModel.Description("0")]
        SET_12_BH_RECORD = 0xBF,    // 191
        [System.ComponentModel.Description("0")]
        CONFIG_CUST_SERV_CAL_TYP = 0xC0, // 192
        [System.ComponentModel.Description("0")]
        CONFIG_STATE_OF_RESET_OVR_LOAD_COUNTER = 0xC1, // 193
        [System.ComponentModel.Description("0")]
        SET_FRIENDLY_CONSUMPTION = 0xC2, // 194
        /// <summary>
        /// 0xC3 (195) has no member, so 0xC2 is followed directly by 0xC4.
        /// </summary>
        [System.ComponentModel.Description("0")]
        SET_CURRENT_BPH_INDEX = 0xC4,  // 196
        [System.ComponentModel.Description("0")]
        SET_NOT_MAKE_NEW_BILLING_WITH_NEW_DATE_CFG = 0xC5, // 197
        [System.ComponentModel.Description("0")]
        SET_MAKE_PREV_12MONTH_RECALC_CFG = 0xC6,  // 198
        /// <summary>
        /// 0xFE is the highest code and the only one above 0xC6. Being below 0xFF, it still fits in
        /// a single byte.
        /// </summary>
        [System.ComponentModel.Description("0")]
        CONFIG_SET_TIME_CONSUM_TEST_ACCURACY = 0xFE, // 254
    }
}
