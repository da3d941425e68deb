using System;
using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>UTC timestamps in whole seconds since 1970-01-01.</summary>
    public static class TimeUtil
    {
        public const int SECONDS_PER_MIN = 60;
        public const int SECONDS_PER_DAY = 24 * 60 * 60;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static long _cachedTimestamp;
        private static int _cachedFrame = -1;

        /// <summary>
        /// The current timestamp, taken once a frame so that every reader in a frame sees one
        /// time; refresh takes it anew.
        /// </summary>
        public static long GetUTCTimestamp(bool refresh = false)
        {
            int frame = Time.frameCount;
            if (refresh || frame != _cachedFrame)
            {
                _cachedTimestamp = GetUTCTimestamp(DateTime.UtcNow);
                _cachedFrame = frame;
            }
            return _cachedTimestamp;
        }

        /// <summary>A local or unspecified time is taken as local time.</summary>
        public static long GetUTCTimestamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static DateTime FromUTCTimestamp(long timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }

        /// <summary>Whole hours the local time zone is ahead of UTC, e.g. 8 for UTC+8.</summary>
        public static int GetLocalTimeZone()
        {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        }

        /// <summary>True in the last second of the local day.</summary>
        public static bool IsDayEnd(DateTime time)
        {
            return time.Hour == 23 && time.Minute == 59 && time.Second == 59;
        }

        /// <summary>The timestamp of the first local day boundary after timestamp.</summary>
        public static long GetCrossUTCTimestamp(long timestamp)
        {
            DateTime local = FromUTCTimestamp(timestamp).ToLocalTime();
            return GetUTCTimestamp(local.Date.AddDays(1));
        }

        /// <summary>
        /// A stored time later than now (a clock set back since it was saved) is brought back to
        /// now, so waits measured from it do not grow.
        /// </summary>
        public static long GetFixUTCTimestamp(long timestamp)
        {
            long now = GetUTCTimestamp();
            return timestamp > now ? now : timestamp;
        }
    }
}
