using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.DailyRewards.Model;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// The app as the cloud configures it: its slug and its modules' settings (chests: nbSlots,
    /// acceleration, timePerCurrency; daily_reward).
    /// </summary>
    public class Application : JSONBasedClass
    {
        public string Slug { get; private set; }
        public JSONObject ModulesConfig { get; private set; }
        public DailyRewardConfig DailyReward { get; private set; }

        public override void Init(JSONObject json)
        {
            Slug = json["slug"];
            ModulesConfig = json["modules_config"].AsObject ?? new JSONObject();
            DailyReward = new DailyRewardConfig(ModulesConfig["daily_reward"].AsObject ?? new JSONObject());
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "slug", Slug }, { "modules_config", ModulesConfig } };
        }
    }
}
