/*
 * Maps the shared analytics events onto GameAnalytics calls. Game start and end become progression
 * events, earned and spent resources become source or sink resource events, and successful in-app
 * transactions are skipped. Every other key becomes a design event.
 */
using GameAnalyticsSDK;
using UnityEngine;

using System.Collections.Generic;


namespace AlreNor.Services.ExternalServices.Analytics {
	public class GameAnalyticsProvider : IAnalyticsProvider{
		public bool IsReady => true;

		/// <summary>
		/// The GameAnalytics component is created on a new scene object before Initialize is
		/// called. IsReady reports true regardless of this.
		/// </summary>
		public void Init(){
			new GameObject("GameAnalytics").AddComponent<GameAnalytics>();
			GameAnalytics.Initialize();
		}

		public void SendEvent (string key, Dictionary<string, object> parameters) {
			// Start and end events must carry "mode" (and may carry "level"), or the lookup throws.
			if (string.Equals(key, CommonEventName.StartGame)) {
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, parameters["mode"].ToString(), parameters.ContainsKey("level") ? parameters["level"].ToString() : null);
			}
			else if (string.Equals(key, CommonEventName.EndGame)) {
				var status = (string)parameters["status"];
				// Any status other than FAILED counts as complete.
				GameAnalytics.NewProgressionEvent(status!=nameof(COMPLETION_STATUS.FAILED) ? GAProgressionStatus.Complete : GAProgressionStatus.Fail, parameters["mode"].ToString(), parameters.ContainsKey("level") ? parameters["level"].ToString() : null, null, parameters.ContainsKey("score") ? System.Convert.ToInt32(parameters["score"]) : 0);
			}
			else if (string.Equals(key, CommonEventName.InAppTransactionSucceeded)) {
				//already send in design and resources
			}
			else if (string.Equals(key, CommonEventName.EarnedResources) || string.Equals(key, CommonEventName.SpentResources)) {
				// The casts need exact types: the name, item type and id must be strings and
				// "amount" must be a boxed float, or they throw.
				GameAnalytics.NewResourceEvent(string.Equals(key,CommonEventName.EarnedResources)?GAResourceFlowType.Source:GAResourceFlowType.Sink,(string) parameters["name"], (float)parameters["amount"],(string)parameters["itemType"], (string)parameters["itemId"]);
			}
			else {
				// Design events without a "value" entry are counted as 1.
				GameAnalytics.NewDesignEvent(key, (parameters.ContainsKey("value"))?System.Convert.ToSingle(parameters["value"]):1);
			}
		}
	}
}
