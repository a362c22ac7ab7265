/*
 * Reports that a popup was shown, with its name and location, as one analytics event. The rating
 * popup reuses it under the name "rating".
 */
using UnityEngine;

using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
	public static class PopupEvents{

		public static void ShowRatingPopUp(string location){
            ShowPopup("rating", location);
		}

        public static void ShowPopup (string name, string location) {
            var data = new Dictionary<string, object>() {
                {"name", name },
                {"location", location }
            };
            AnalyticsCenter.SendEvent("show popup", data);
        }

    }
}
