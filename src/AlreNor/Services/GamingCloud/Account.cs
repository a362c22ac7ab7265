using System;
using System.Globalization;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// The player's profile, kept on the device.
    /// </summary>
    public static class Account
    {
        private static SelfUser _self;

        /// <summary>
        /// forceReset reads the profile again from the device; wantResolved changes nothing, the
        /// profile is always there.
        /// </summary>
        public static IPromise<SelfUser> GetProfile(bool forceReset = false, bool wantResolved = false)
        {
            if (_self == null || forceReset)
                _self = DataCache.GetOne<SelfUser>(SelfUser.CACHE_KEY) ?? new SelfUser();
            return Promise<SelfUser>.Resolved(_self);
        }
    }

    /// <summary>
    /// The player's dates of the daily rewards; DateTime.MinValue until set. Save writes them.
    /// </summary>
    public class SelfUser : JSONBasedClass
    {
        internal const string CACHE_KEY = "SELF_USER";

        public DateTime LastCheckin { get; private set; } = DateTime.MinValue;
        public DateTime DailyRewardStrikeStart { get; private set; } = DateTime.MinValue;

        public void SetLastCheckIn(DateTime date)
        {
            LastCheckin = date;
        }

        public void SetDailyRewardStrikeStart(DateTime date)
        {
            DailyRewardStrikeStart = date;
        }

        public void Save()
        {
            DataCache.CacheOne(CACHE_KEY, this);
        }

        public override void Init(JSONObject json)
        {
            LastCheckin = DateTime.Parse(json["last_checkin"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            DailyRewardStrikeStart = DateTime.Parse(json["daily_reward_strike_start"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject
            {
                { "last_checkin", LastCheckin.ToString("o", CultureInfo.InvariantCulture) },
                { "daily_reward_strike_start", DailyRewardStrikeStart.ToString("o", CultureInfo.InvariantCulture) }
            };
        }
    }
}
