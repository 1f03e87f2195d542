using System;

namespace Drarivan
{
    /// <summary>
    /// UNIX時間 ⇔ DateTime の変換
    /// </summary>
    public static class DateTimeUtil
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToUnixTimeStamp(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
        }

        /// <summary>
        /// Returns the local time of the given UNIX seconds, the clock the game compares with.
        /// </summary>
        public static DateTime FromUnixTimeStamp(long unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
        }
    }
}
