using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;

namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    /// <summary>
    /// One day of the daily rewards: the product it gives, its state for the player and, from the
    /// check-in until the claim, the action token that lets it be claimed.
    /// </summary>
    public class DailyRewardProduct : JSONBasedClass
    {
        public enum STATE
        {
            UNAVAILABLE,
            CLAIMABLE,
            CLAIMED,
            MISSED
        }

        public ShopProductRef Product { get; private set; }
        public STATE State { get; private set; }
        public ActionToken ActionToken { get; private set; }

        public void SetState(STATE state)
        {
            State = state;
        }

        public void CreateActionToken(ActionToken actionToken)
        {
            ActionToken = actionToken;
        }

        public void ConsumeActionToken()
        {
            ActionToken = null;
        }

        public override void Init(JSONObject json)
        {
            Product = new ShopProductRef();
            Product.Init(json["product"].AsObject);
            State = Enum.TryParse(json["state"], out STATE state) ? state : STATE.UNAVAILABLE;
            ActionToken = json.Has("action_token") ? new ActionToken(json["action_token"].AsObject) : null;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject { { "product", Product.ToJSON() }, { "state", State.ToString() } };
            if (ActionToken != null)
                json.Add("action_token", ActionToken.ToJSON());
            return json;
        }
    }
}
