using System;

namespace alroVel
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC as a UTC time.
        /// </summary>
        public static DateTime FromUnixTimestamp(double seconds)
        {
            return DateTime.UnixEpoch.AddSeconds(seconds);
        }
    }
}
