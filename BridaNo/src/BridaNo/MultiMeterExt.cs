/*
 * Holds an effective-times count and a start and end consumer ID range.
 */
namespace BridaNo
{
    public class MultiMeterExt
    {
        public ushort timesEffective;
        public uint startConusmerID;
        public uint endConusmerID;
        public MultiMeterExt() { }
    }
}
