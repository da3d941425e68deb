using QuabeRex.Utils;

namespace QuabeRex
{
    /// <summary>The device's clock.</summary>
    public static class Timmer
    {
        /// <summary>Seconds since 1970-01-01 UTC by this device's clock.</summary>
        public static double localTimeStamp
        {
            get { return TimeUtil.GetUTCTimestamp(); }
        }
    }
}
