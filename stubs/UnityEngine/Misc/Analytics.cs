// Stand-in for the Unity engine's UnityEngine.Analytics.Analytics (not the engine's code).
// Analytics are not enabled here: events are not sent anywhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.AnalyticsDisabled;
        }

        public static AnalyticsResult FlushEvents() { return AnalyticsResult.AnalyticsDisabled; }
    }
}
