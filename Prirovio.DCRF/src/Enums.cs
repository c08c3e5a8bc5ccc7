/*
 * Defines result codes, card object identifiers and object lengths. MsgCode attaches a Description
 * attribute with a display message to each code except SUCCESS, which is why System.ComponentModel
 * is imported. ObjectExecution numbers card objects from 1. ObjectsLenth reuses some of its member
 * names to give a length for each of those objects.
 */
using System.ComponentModel;

namespace Prirovio.DCRF
{
    /// <summary>
    /// SUCCESS is 0, and each code from 1 to 19 carries a display message.
    /// </summary>
    public enum MsgCode
    {
        SUCCESS = 0,
        [Description("Invilied Read")]
        INVALIED_READ = 1,
        [Description("Invilied Write")]
        INVALIED_WRITE = 2,

        [Description("Data Error!")]
        DATA_CORRUPTION = 3,

        [Description("Wrong Card!")]
        INCORRECT_CARDID = 4,

        [Description("Wrong Card for this Meter!")]
        INCORRECT_METERID = 5,

        [Description("Mismatch ID, Don't Replace Card!")]
        INCORRECT_CLIENTID = 6,

        /// <summary>
        /// Several codes share the text "Error!", so only the enum value tells them apart.
        /// </summary>
        [Description("Error!")]
        INCORRECT_METEREXT = 7,

        [Description("Error!")]
        INCORRECT_METERACTION = 8,

        [Description("Error!")]
        INCORRECT_PRICE = 9,

        [Description("Error!")]
        INCORRECT_RECHARGE = 10,

        [Description("Error!")]
        INCORRECT_OFFTIME = 11,

        [Description("Error!")]
        INCORRECT_OVERDRAFT = 12,

        [Description("Invilied this credit info!")]
        INCORRECT_ThisCreditInfo = 13,

        [Description("Meter error, Readings")]
        INCORRECT_ReadingsQty = 14,

        [Description("Meter error, Balance")]
        INCORRECT_CreditBalance = 15,

        [Description("Meter error, MachineFalt")]
        INCORRECT_MalFun = 16,

        [Description("Error!")]
        INCORRECT_MState = 17,

        [Description("Error!")]
        INCORRECT_DEDUCTIONS = 18,

        [Description("No Card!")]
        SYSTEM_ERROR = 19,
    }
    /// <summary>
    /// There is no zero member, so a default-initialized value matches no named object.
    /// </summary>
    public enum ObjectExecution
    {
        CardID = 1,
        InitializeCard = 2,
        ClientID = 3,
        MeterID = 4,
        SetClientCard = 5,
        MeterActions = 6,
        PriceSched = 7,
        Deductions = 8,
        OffTimes = 9,
        ThisCreditInfo = 10,
        OverCraftCredit = 11,
        CreditBalance = 12,
        ReadingsQty = 13,
        MState = 14,
        MalFun = 15,
        MeterMap = 16,
        MultiMeterExt = 17,
        DateTime = 18,
        ConfigActions = 19,
        CardConfigObject = 20,
        RetrievalCard = 21,
        RetrievalCardMultiMeterExt = 22,
        RetrievalCardReqData = 23,
        SetMaintainCard = 24,
        MaintainActivity = 25,
        MaintainDate = 26,
        ReplaceCardObj = 27,

        /// <summary>
        /// This is the only member here with a Description, written fully qualified.
        /// </summary>
        [System.ComponentModel.Description("Initialize Object")]
        InitializeObject = 28,
        ClientCard = 29,
        MaintainCard = 30,
        ConfigurationCard = 31,
        ReadCheckSum = 32,
        ReadZeroSector = 33,
        ReadAllData = 34,
        ReadMassCheckCard = 35,
        ReadRetrication = 36,
    }



    /// <summary>
    /// The numbers here are lengths, not identifiers, so casting by value between this enum and
    /// ObjectExecution does not pair objects: CardID is 1 there but 20 here.
    /// </summary>
    public enum ObjectsLenth
    {
        CardID = 20,
        ClientID = 12,
        MeterID = 12,
        MeterActions = 1,
        PriceSched = 78,
        Deductions = 16,
        OffTimes = 55,
        ThisCreditInfo = 16,
        OverCraftCredit = 8,
        MultiMeterExt = 12,
        DateTime = 4,
        RetrievalCardMultiMeterExt = 12,
        RetrievalCardReqData = 1,
        /// <summary>
        /// ReplaceCardObj, at 257, is the longest entry.
        /// </summary>
        ReplaceCardObj = 257
    }
}
