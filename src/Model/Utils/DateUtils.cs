/*
 * Converts between epoch milliseconds, local time and a UTC-labelled text form of dates.
 */
using System;

namespace DE.Model.Utils
{
    public static class DateUtils
    {
        public static string SerializeFormat = "s";
        public static DateTime ConvertUtcMillisecondToLocalTime(long t)
        {
            // Drops cached time zone data so a changed system time zone is picked up.
            TimeZoneInfo.ClearCachedData();
            // Keeps whole seconds only, because t / 1000 is integer division: 1500 becomes 1
            // second. A t of 0 yields the default DateTime, which is returned unconverted.
            DateTime date = t != 0 ? new DateTime(1970, 01, 01, 0, 0, 0).AddSeconds(t / 1000) : new DateTime();
            return t != 0 ? TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo.Local) : date;
        }

        /// <summary>
        /// Serialize date as UTC
        /// </summary>
        public static string Serialize(DateTime date)
        {
            return date.ToString(SerializeFormat) + "-00:00";//utc
        }

        /// <summary>
        /// Deserialize date as UTC
        /// </summary>
        public static DateTime Deserialize(string date)
        {
            // Strips the last six characters, which is the offset text that Serialize appends.
            return DateTime.Parse(date.Remove(date.Length - 6));
        }

        public static DateTime UTCNow { get { return DateTime.Now.ToUniversalTime(); } }
    }
}
