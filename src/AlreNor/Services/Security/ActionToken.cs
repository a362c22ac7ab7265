using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.Security
{
    public enum ACTION_ID
    {
        DISPLAY_REWARDED
    }

    /// <summary>
    /// Proof of an action of the player (a watched video, a daily check-in): a JSON object with the
    /// action's id, its parameters and a unique token value made when the action happens.
    /// </summary>
    public class ActionToken : JSONObject
    {
        public ActionToken()
        {
        }

        public ActionToken(string actionId, JSONObject actionParams)
        {
            Add("action_id", actionId);
            Add("params", actionParams ?? new JSONObject());
            Add("action_token", Guid.NewGuid().ToString());
        }

        public ActionToken(JSONObject json)
        {
            foreach (KeyValuePair<string, JSONNode> pair in json)
                Add(pair.Key, pair.Value);
        }

        public string action_token => this["action_token"];

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            foreach (KeyValuePair<string, JSONNode> pair in this)
                json.Add(pair.Key, pair.Value);
            return json;
        }
    }
}
