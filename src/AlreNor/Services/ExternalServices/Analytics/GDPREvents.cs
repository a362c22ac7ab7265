/*
 * Reports the GDPR consent popup to analytics with two events, one when it is shown and one when
 * the consent status changes. Each is tagged with whether the popup is custom and where it
 * appeared.
 */
using UnityEngine;

using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
    public static class GDPREvents {
        public enum CONSENT_TYPE {
            ACCEPTED,
            DENIED,
            UNKNOWN,
        }

        public static void GDPRPopupShow(bool isCustom, string location) {
            var data = new Dictionary<string, object>() {
                {"custom", isCustom },
                {"location", location }
            };
            AnalyticsCenter.SendEvent("GDPR popup show", data);
        }

        public static void GDPRStatusChanged(CONSENT_TYPE type, bool isCustom, string location) {
            // The consent is sent as its enum name, e.g. "DENIED".
            var data = new Dictionary<string, object>() {
                {"consent", type.ToString() },
                {"custom", isCustom },
                {"location", location }
            };
            AnalyticsCenter.SendEvent("GDPR popup consent", data);
        }
    }
}
