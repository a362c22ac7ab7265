/*
 * Sends events to Unity Analytics as custom events. It splits a colon-separated key the same way
 * the Facebook provider does, but passes all parameters through, including any "value".
 */
using UnityEngine.Analytics;

using System.Collections.Generic;


namespace AlreNor.Services.ExternalServices.Analytics {
    public class UnityAnalytics : IAnalyticsProvider
    {
        public bool IsReady => UnityEngine.Analytics.Analytics.enabled;

        public void Init () {
        }

        public void SendEvent (string key, Dictionary<string, object> parameters = null) {
            var keyArray = key.Split(':');
            key = keyArray[0];

            // A null dictionary is replaced with an empty one, so key parts can still be added and
            // the call works without parameters.
            if (parameters == null) {
                parameters = new Dictionary<string, object>();
            }

            // E.g. "open:shop" becomes event "open" with name = "shop", and any further parts
            // become key2, key3 and so on.
            if (keyArray.Length > 1) {
                for (int i = 1; i < keyArray.Length; i++) {
                    string name = "key" + i;
                    if (i == 1) {
                        name = "name";
                    }
                    parameters[name] = keyArray[i];
                }
            }
            UnityEngine.Analytics.Analytics.CustomEvent(key, parameters);
        }
    }
}
