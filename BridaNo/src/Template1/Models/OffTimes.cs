/*
 * Byte-sized working-day, cutoff, grace and working-hour settings laid out for interop marshaling,
 * plus two holiday arrays named for month and day.
 */
using System.Runtime.InteropServices;

namespace Template1.Models
{
    public struct OffTimes
    {
        public byte WrkDays;
        public byte CutOffTime;                 //  In days
        public byte GracePeriod;
        public byte WStartHr;
        public byte WEndHr;
        /// <summary>
        /// Each holiday array takes a fixed 25 bytes inline in the unmanaged layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] HolidayMonth; //[25]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] HolidayDay;   //[25]
    }



}
