// Stand-in for the Unity engine's UnityEngine.Analytics: CustomEvent prints the event with its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only two of Unity's AnalyticsResult values exist here.
    /// </summary>
    public enum AnalyticsResult { Ok, AnalyticsDisabled }

    public static class Analytics
    {
        public static bool enabled = true;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            var values = eventData == null ? "" : string.Join(", ", eventData.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"Analytics.CustomEvent {customEventName} {{{values}}}");
            return AnalyticsResult.Ok;
        }
    }
}
