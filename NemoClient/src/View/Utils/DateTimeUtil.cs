using System;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Timestamps in milliseconds since 1970-01-01 UTC, as the server and the local store keep
    /// them.
    /// </summary>
    public static class DateTimeUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeStamp()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        }

        public static DateTime TimeStamp2LocalTime(long timeStamp)
        {
            return Epoch.AddMilliseconds(timeStamp).ToLocalTime();
        }
    }
}
