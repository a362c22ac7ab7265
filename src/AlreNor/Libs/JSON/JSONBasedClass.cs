namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A model read from and written to a JSON object.
    /// </summary>
    public abstract class JSONBasedClass
    {
        public abstract void Init(JSONObject json);

        public abstract JSONObject ToJSON();
    }
}
