using System.Collections.Generic;
using Firebase.Analytics;

namespace QuabeRex
{
    /// <summary>
    /// Records tracking events: an event is a name and its values as strings (null as ""), after
    /// the values every event carries (AddCommonValues). While isOn, each event goes to the
    /// analytics service.
    /// </summary>
    public class MTTracker
    {
        /// <summary>While false (the level editor), no event is recorded.</summary>
        public bool isOn = true;

        public void Track(string eventName, params object[] values)
        {
            if (!isOn || string.IsNullOrEmpty(eventName))
            {
                return;
            }
            List<string> all = new List<string>();
            AddCommonValues(all);
            if (values != null)
            {
                foreach (object value in values)
                {
                    all.Add(value != null ? value.ToString() : string.Empty);
                }
            }
            Send(eventName, all);
        }

        protected virtual void AddCommonValues(List<string> values)
        {
        }

        protected virtual void Send(string eventName, List<string> values)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }
    }
}
