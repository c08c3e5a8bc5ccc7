/*
 * Identifies a meter; meterMan is a char array whose two-element MarshalAs size applies only when
 * marshalled.
 */
using System.Runtime.InteropServices;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct MeterID
    {
        public uint meterID;
        public byte meterDim;
        public ushort meterOrigin;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] meterMan;

        public byte chargeMode;
    }
    // ReSharper restore InconsistentNaming
}
