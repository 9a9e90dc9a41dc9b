/*
 * Unix epoch conversions in milliseconds, plus fixed-pattern date formatting.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichTime
    {
        public const string SimpleFormat = "dd.MM.yyyy HH:mm:ss";

        public static long UnixTime()
        {
            var d = DateTime.UtcNow;
            // Despite the name, the value is milliseconds since the epoch in UTC, with the
            // fraction truncated.
            return (long) ((d - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }

        /// <summary>
        /// Seconds since the Unix epoch, with the milliseconds as the fraction.
        /// </summary>
        public static double UnixTimeSeconds()
        {
            return UnixTime() / 1000.0;
        }

        public static DateTime FromUnixTime(long stamp)
        {
            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One millisecond is 10,000 ticks, so the stamp must be milliseconds; 1500 gives 1.5
            // seconds past the epoch, in UTC.
            var span = stamp * 10000L;
            return start.Add(new TimeSpan(span));
        }

        public static string ToSimpleString(this DateTime dateTime)
        {
            // The ':' in the pattern takes the current culture's time separator, while '.' stays
            // literal.
            return dateTime.ToString(SimpleFormat);
        }
    }
}
