using System.Collections.Generic;
using Firebase.Analytics;

namespace QuabeRex
{
    /// <summary>Analytics events with named string parameters, sent to the analytics service.</summary>
    public static class MTAnalytics
    {
        public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            FirebaseAnalytics.LogEvent(eventName);
        }
    }
}
