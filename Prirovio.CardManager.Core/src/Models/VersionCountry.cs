/*
 * Enumerates three version variants numbered 0 to 2, so default(VersionCountry) is WaterSmart.
 */
namespace Prirovio.CardManager.Core.Models
{
    public enum VersionCountry
    {
        WaterSmart = 0,
        WaterRFID = 1,
        WaterRFIDEGYPTTENDER = 2
    }
}
