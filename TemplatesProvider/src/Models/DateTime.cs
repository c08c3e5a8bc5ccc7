using System;
using System.Reflection;

namespace TemplatesProvider.Models
{
    /// <summary>
    /// DateTime struct
    /// </summary>
    [Serializable]
    public struct DateTime
    {
        /// <summary>
        /// Date Month
        /// </summary>
        public byte mon;

        /// <summary>
        /// Date Year
        /// </summary>
        public byte year; //0 - 99. Year: 2000 is 0

        /// <summary>
        /// Minutes since the start of the month
        /// </summary>
        public ushort min;

        /// <summary>
        /// Convert Date into DateTime format
        /// Date format : YYYY/MM/DD HH:MM:SS.mmm mm is ignored in this function.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime Parse(string date)
        {
            // Any parse failure returns this all-zero value after logging.
            DateTime dateTime = new DateTime();

            try
            {
                System.DateTime dtSelectedDate = System.DateTime.Parse(date);
                System.DateTime firstDateOfMonth = new System.DateTime(dtSelectedDate.Year, dtSelectedDate.Month, 1, 0, 0, 0);
                var year = dtSelectedDate.Year;
                // A year before 2000 becomes 0, but month and minutes still come from the parsed
                // date. A year above 2255 fails byte.Parse, and the catch returns the zero value.
                if (year < 2000)
                    year = 2000;
                // The offset from the first of the month. For example, "2021/03/02 01:30" gives 1
                // day 90 minutes = 1530 minutes.
                var ret = dtSelectedDate.Subtract(firstDateOfMonth);
                dateTime.year = byte.Parse((year - 2000).ToString());
                dateTime.mon = byte.Parse(dtSelectedDate.Month.ToString());
                // Seconds round to the nearest minute. A 31-day month peaks near 44640, within
                // ushort's 65535.
                var mins = Math.Round(ret.TotalMinutes);
                // Abs and Split keep only the unsigned whole part of the rounded value before
                // parsing.
                dateTime.min = ushort.Parse((Math.Abs(mins).ToString()).Split('.')[0]);
                return dateTime;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, System.DateTime.Now.ToShortTimeString(), ex);
                return dateTime;
            }
        }

        /// <summary>
        /// a static function to get system dateTime format from simple dateTime format
        /// </summary>
        /// <param name="date">Date Format</param>
        /// <returns>Datetime Format (DateTime)</returns>
        public static System.DateTime GetSystemDate(DateTime date)
        {
            try
            {

                // Month 0 is read as January.
                var selectedMonth = Convert.ToInt32(date.mon) == 0 ? 1 : Convert.ToInt32(date.mon); ;
                var selectedyear = (Convert.ToInt32(date.year) + 2000);
                var selectedmin = Convert.ToInt32(date.min);
                System.DateTime firstDateOfYear = new System.DateTime(selectedyear, selectedMonth, 1, 0, 0, 0);
                // Example: year 21, mon 3, min 1530 gives 2021-03-02 01:30. Any failure returns
                // the current local time.
                return firstDateOfYear.AddMinutes(selectedmin);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, System.DateTime.Now.ToShortTimeString(), ex);
                return System.DateTime.Now;
            }
        }

        public override string ToString()
        {
            // min is printed as a raw minute count, not as a clock time.
            return string.Format("{0}/{1} {2}", mon, 2000 + year, min);
        }
    }
}
