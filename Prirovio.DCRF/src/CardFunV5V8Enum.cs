
/*
 * Names the V5V8 card functions. Values run consecutively from zero to ten, except for two
 * outliers.
 */
namespace Prirovio.DCRF
{
    public enum CardFunV5V8Enum
    {
        UserCard = 0,
        CheckCard = 1,
        SettingCard = 2,
        UnlockCard = 3,
        DisabledCard = 4,
        ZeroCard = 5,
        CleanAwayCard = 6,
        SetAreaCard = 7,
        ReadHolydayAndPriceCard = 8,
        RetrivalCardFor250Meters = 9,
        SetMeterIdCard = 10,
        /// <summary>
        /// ReplaceCard breaks the run with value 54.
        /// </summary>
        ReplaceCard = 54,
        /// <summary>
        /// None is -1, so it matches no function value.
        /// </summary>
        None = -1
    }
}
