/*
 * Meter protocols; MeterContainsNewFirmware takes one but does not use it.
 */
namespace Prirovio.CardManager.Core.Enums.Meter
{
    public enum MeterProtocolsEnum
    {
        STS,
        DLMS_HAC,
        Landis_Gyr,
        List_Com_Ports
    }
}
