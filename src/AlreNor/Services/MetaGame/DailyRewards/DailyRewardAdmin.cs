/*
 * Reads the daily-reward configuration of the selected application and saves changes through the
 * admin update endpoint.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.DailyRewards.Model;

namespace AlreNor.Services.MetaGame.DailyRewards
{
	public class DailyRewardAdmin
	{
		/**
         * Get daily rewards
         *
         */
		public static IPromise<DailyRewardConfig> Get(bool forceReset = false)
		{
			// forceReset is passed on to GetOne; Update sets it to true so its reread goes through
			// GetOne with forceReset set.
			return ApplicationController.GetSelectedApplication(true).Then(selectedApplication =>
				{
					var appKey = selectedApplication.Slug;
					return ApplicationController
					       .GetOne(appKey, true, forceReset)
					       .Then(application => application.DailyReward);
				}
			);
		}

		public static IPromise<DailyRewardConfig> Update(JSONObject dailyRewardsJson)
		
		{
			// Resolves with the configuration read back by Get(true), not with the update call's
			// response.
			return DataLoader
			       .GetOne<JSONObjectClass>("/admin/application/module/update", data: dailyRewardsJson,
			                                isBackgroundCall: true, forceReset: true).Then(dailyRewards => Get(true) );
		}
	}
}
