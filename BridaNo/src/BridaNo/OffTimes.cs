/*
 * Holds working days, cut-off, grace period and working-hour bytes, plus holiday month and day
 * arrays.
 */
namespace BridaNo
{
    public class OffTimes
    {
        public byte WrkDays;
        public byte CutOffTime;
        public byte GracePeriod;
        public byte WStartHr;
        public byte WEndHr;

        public byte[] HolidayMonth;
        public byte[] HolidayDay;
        public OffTimes() { }
    }
}
