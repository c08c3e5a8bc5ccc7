/*
 * Pairs a one-byte name with a byte array; the constructor keeps the array reference it is given,
 * so later changes by the caller show through.
 */
namespace BridaNo
{
    public class MeterMap
    {
        public byte dataName;
        public byte[] dataValue;
        public MeterMap(byte dataName, byte[] dataValue)
        {
            this.dataName = dataName;
            this.dataValue = dataValue;
        }
    }
}
