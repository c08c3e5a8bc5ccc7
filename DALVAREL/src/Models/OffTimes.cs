/*
 * Holds work-day, cutoff, grace and hour settings as single bytes. HolidayMonth and HolidayDay are
 * both sized 25 for marshalling and stay null until assigned.
 */
using System.Runtime.InteropServices;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct OffTimes
    {
        public byte WrkDays;
        public byte CutOffTime;
        public byte GracePeriod;
        public byte WStartHr;
        public byte WEndHr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] HolidayMonth;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] HolidayDay;
    }
    // ReSharper restore InconsistentNaming



}
