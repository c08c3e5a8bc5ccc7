/*
 * Holds five MalFun entries, an error byte and four dates. Both array fields are null in a default
 * instance until assigned.
 */
using System.Runtime.InteropServices;
using System;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming

    public struct MState
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public MalFun[] meterState;
        public byte MeterErrors;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public DateTime[] MeterStateDates;

    }

    // ReSharper restore InconsistentNaming
}
