/*
 * Sends analytics events to Tenjin from a scene component. Start gets the Tenjin instance, opts in
 * a list of device and install parameters, and connects. Each resume from pause fetches the
 * instance and connects again.
 */
using UnityEngine;

using System.Collections.Generic;


namespace AlreNor.Services.ExternalServices.Analytics {
	public class TenjinProvider : MonoBehaviour, IAnalyticsProvider{
		private static readonly string API_KEY = "YOUR_TENJIN_API_KEY";

		/// <summary>
		/// Stays false until Start has run on this component.
		/// </summary>
		public bool IsReady => TenjinInstance != null;

		public BaseTenjin TenjinInstance;

		void Start(){
			TenjinInstance = Tenjin.getInstance(API_KEY);
			List<string> optInParams = new List<string>{
				"ip_address",
				"advertising_id",
				"developer_device_id",
				"limit_ad_tracking",
				"referrer",
				"iad",
				"os_version",
				"build_id",
				"device",
				"platform",
				"os_version_release",
				"connection_type",
				"timezone"
			};

			TenjinInstance.OptInParams(optInParams);
			TenjinInstance.Connect();
		}

		/// <summary>
		/// Left empty because setup happens in Start and on resume.
		/// </summary>
		void IAnalyticsProvider.Init (){

		}

		public void SendEvent(string key, Dictionary<string,object> parameters = null){
			// Only a "value" parameter is forwarded, as text, and all other parameters are
			// dropped.
			if (parameters != null && parameters.ContainsKey("value"))
				TenjinInstance.SendEvent(key, parameters["value"].ToString());
			else 
				TenjinInstance.SendEvent(key);
		}

		void OnApplicationPause(bool pause){
			if (!pause) {
				TenjinInstance = Tenjin.getInstance(API_KEY);
				TenjinInstance.Connect();
			}
		}
	}
}
