/*
 * Forwards an analytics event to the Facebook SDK. Colon-separated parts of the key become
 * parameters, and a "value" parameter is taken out and logged as the event's summed value.
 */
using UnityEngine;

using System.Collections.Generic;

using Facebook.Unity;

namespace AlreNor.Services.ExternalServices.Analytics {
    public class FacebookAnalytics : IAnalyticsProvider {
        public bool IsReady => FB.IsInitialized;

        public void Init () {
            AlreNor.Tools.Facebook.FbWraper.Init();
        }

        public void SendEvent (string key, Dictionary<string, object> parameters = null) {
            bool logWithoutValue = false;
            float valueToSum = 0f;
            var keyArray = key.Split(':');
            key = keyArray[0];
            if (parameters == null) {
                logWithoutValue = true;
                parameters = new Dictionary<string, object>();
            }
            // A key such as "buy:sword:gold" logs event "buy" with name = "sword" and key2 =
            // "gold". These overwrite entries of the same names, and they are written into the
            // caller's dictionary.
            if (keyArray.Length > 1) {
                for (int i = 1; i < keyArray.Length; i++) {
                    string name = "key" + i;
                    if (i == 1) {
                        name = "name";
                    }
                    parameters[name] = keyArray[i];
                }
            }
            // The "value" entry is removed, so it is sent only as the summed value and not also as
            // a parameter.
            if (parameters.ContainsKey("value")) {
                // Any boxed numeric type converts, e.g. an achievement's int value.
                valueToSum = System.Convert.ToSingle(parameters["value"]);
                parameters.Remove("value");
            }
            else {
                logWithoutValue = true;
            }
            // If no dictionary or no "value" entry was given, the event is logged with a null
            // value, so nothing is summed.
            if (logWithoutValue) {
                FB.LogAppEvent(key, null, parameters);
                return;
            }
            FB.LogAppEvent(key, valueToSum, parameters);
        }
    }
}
