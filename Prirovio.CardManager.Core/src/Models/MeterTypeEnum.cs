/*
 * Lists meter types with explicit, non-contiguous values, and two members carry Description
 * attributes that give display text.
 */
namespace Prirovio.CardManager.Core.Models
{
    public enum MeterTypeEnum
    {
        Single_RFID = 0,
        Water_Smart = 8,
        Water_RFID = 9,
        [System.ComponentModel.Description("Prirovio 0.75 Inch")]
        Water_EGRFID = 10,
        [System.ComponentModel.Description("Prirovio 1.25 Inch 32 DN")]
        Water_EGRFID_V8_1_25_Inch = 11
    }
}
