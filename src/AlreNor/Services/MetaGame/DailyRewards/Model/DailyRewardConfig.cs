using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;

namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    /// <summary>
    /// The application's daily_reward module: its rewards and the price of restoring a missed day
    /// per currency (restore_prices).
    /// </summary>
    public class DailyRewardConfig : JSONBasedClass
    {
        private JSONObject _json;

        public DailyRewardConfig() { }
        public DailyRewardConfig(JSONObject json) { Init(json); }

        /// <summary>Throws when the currency has no restore price.</summary>
        public DailyRewardPrice GetRestorePrice(CURRENCY currency)
        {
            JSONNode price = _json["restore_prices"][currency.ToString().ToLower()];
            if (price.AsString == null)
                throw new AlreNorError(ERROR_STATUS.NOT_FOUND, "No restore price in " + currency);
            return new DailyRewardPrice(currency, price);
        }

        public override void Init(JSONObject json)
        {
            _json = json;
        }

        public override JSONObject ToJSON()
        {
            return _json;
        }
    }

    /// <summary>
    /// A price in one currency.
    /// </summary>
    public class DailyRewardPrice
    {
        public DailyRewardPrice(CURRENCY currency, int price)
        {
            Currency = currency;
            Price = price;
        }

        public CURRENCY Currency { get; private set; }
        public int Price { get; private set; }
    }

    /// <summary>
    /// What the last check-in left to do: restore a missed day, or claim a finished series; and the
    /// check-in's action token until it is claimed.
    /// </summary>
    public class DailyRewardCheckinResponse : JSONBasedClass
    {
        public bool ShouldRestore { get; private set; }
        public bool ShouldClaim { get; private set; }
        public ActionToken ActionToken { get; private set; }

        public void SetShouldRestore(bool shouldRestore)
        {
            ShouldRestore = shouldRestore;
        }

        public void SetShouldClaim(bool shouldClaim)
        {
            ShouldClaim = shouldClaim;
        }

        public void CreateActionToken(ActionToken actionToken)
        {
            ActionToken = actionToken;
        }

        /// <summary>Claiming the token also ends the need to claim.</summary>
        public void ConsumeActionToken()
        {
            ActionToken = null;
            ShouldClaim = false;
        }

        public override void Init(JSONObject json)
        {
            ShouldRestore = json["should_restore"];
            ShouldClaim = json["should_claim"];
            ActionToken = json.Has("action_token") ? new ActionToken(json["action_token"].AsObject) : null;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject { { "should_restore", ShouldRestore }, { "should_claim", ShouldClaim } };
            if (ActionToken != null)
                json.Add("action_token", ActionToken.ToJSON());
            return json;
        }
    }

    /// <summary>
    /// What Reset resolves with; a reset answers nothing more, so it resolves null.
    /// </summary>
    public class DailyRewardResetResponse
    {
    }
}
