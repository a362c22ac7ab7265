using AlreNor.Libs.JSON;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// A model that keeps an answer's JSON object as it is.
    /// </summary>
    public class JSONObjectClass : JSONBasedClass
    {
        public JSONObject JSON { get; private set; }

        public override void Init(JSONObject json)
        {
            JSON = json;
        }

        public override JSONObject ToJSON()
        {
            return JSON;
        }
    }
}
