/*
 * Enumerates result codes for card operations, where zero means success and each other value names
 * a read, write, corruption, field-specific or system failure.
 */
namespace Prirovio.CardManager.Core.Models
{
    public enum MsgCode
    {
        /// <summary>
        /// SUCCESS is 0, so a default-initialized MsgCode reads as success.
        /// </summary>
        SUCCESS = 0,
        INVALIED_READ = 1,
        INVALIED_WRITE = 2,
        DATA_CORRUPTION = 3,
        INCORRECT_CARDID = 4,
        INCORRECT_METERID = 5,
        INCORRECT_CLIENTID = 6,
        INCORRECT_METEREXT = 7,
        INCORRECT_METERACTION = 8,
        INCORRECT_PRICE = 9,
        INCORRECT_RECHARGE = 10,
        INCORRECT_OFFTIME = 11,
        INCORRECT_OVERDRAFT = 12,
        INCORRECT_ThisCreditInfo = 13,
        INCORRECT_ReadingsQty = 14,
        INCORRECT_CreditBalance = 15,
        INCORRECT_MalFun = 16,
        INCORRECT_MState = 17,
        INCORRECT_DEDUCTIONS = 18,
        SYSTEM_ERROR = 19
    }
}
