/*
 * Holds a meter's number, dimension, origin, maker code bytes and charging mode byte.
 */
namespace BridaNo
{
    public class MeterID
    {
        public uint meterID;
        public byte meterDim;
        public ushort meterOrigin;
        public byte[] meterMan;//制造代码
        public byte chargeMode;//计费方式
        public MeterID() { }
    }
}
