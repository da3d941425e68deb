// Stands in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics): the events logged while
// collection is on are kept in a list (Logged) that tests read; nothing is sent off this machine.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        internal static readonly List<KeyValuePair<string, object>> Logged = new List<KeyValuePair<string, object>>();

        static bool _collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            _collectionEnabled = enabled;
        }

        public static void LogEvent(string name)
        {
            Record(name, null);
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Record(name, new KeyValuePair<string, double>(parameterName, parameterValue));
        }

        static void Record(string name, object parameter)
        {
            if (_collectionEnabled)
            {
                Logged.Add(new KeyValuePair<string, object>(name, parameter));
            }
        }
    }
}
