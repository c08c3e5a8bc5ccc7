/*
 * Meter model codes; MeterContainsNewFirmware takes one but decides by firmware alone.
 */
namespace Prirovio.CardManager.Core.Enums.Meter
{
    public enum MeterModelCode
    {
        ABU,
        ABUL,
        ABUA12,
        NDM,
        NDMA12,
        NDML
    }
}
