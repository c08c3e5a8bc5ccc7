/*
 * Byte orders that ReadFromByteArray can read multi-byte values in.
 */
namespace Prirovio.CardManager.Core.Enums.Meter
{
    public enum EndianTypes
    {
        LittleEndian,
        BigEndian
    }
}
