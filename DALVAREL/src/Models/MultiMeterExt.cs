/*
 * Holds a ushort count and a start and end consumer ID.
 */
namespace DALVAREL.Models
{
    public struct MultiMeterExt
    {
        public ushort  timesEffective;
        public uint  startConusmerID;
        public uint  endConusmerID;
    }
}
