/*
 * Converts between JSON arrays and lists of JSONBasedClass models, and turns a string-to-int
 * dictionary into a JSON object. ShopCatalogue and ShopCategory use ConvertIntoList and
 * ConvertIntoJSONArray as a pair to read and write their lists.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Extensions
{
    public static class JSONExtensions
    {
        /// <summary>One model per object of the array; a null array gives null.</summary>
        public static List<T> ConvertIntoList<T>(this JSONArray array) where T : JSONBasedClass, new()
        {
            if (array == null)
                return null;
            List<T> list = new List<T>();
            foreach (JSONNode node in array)
            {
                // The new() constraint lets each model start empty, and Init then fills it from
                // its object.
                T item = new T();
                item.Init(node.AsObject);
                list.Add(item);
            }
            return list;
        }

        /// <summary>The models' JSON in an array; a null list gives null.</summary>
        public static JSONArray ConvertIntoJSONArray<T>(this IEnumerable<T> items) where T : JSONBasedClass
        {
            if (items == null)
                return null;
            JSONArray array = new JSONArray();
            // Items are added in the order they are enumerated, so the array keeps the list's
            // order.
            foreach (T item in items)
                array.Add(item.ToJSON());
            return array;
        }
    }

    public static class DictionnaryExtensions
    {
        public static JSONObject ConvertToJSON(this Dictionary<string, int> dictionary)
        {
            JSONObject json = new JSONObject();
            // Each entry becomes a numeric field under its key.
            foreach (KeyValuePair<string, int> pair in dictionary)
                json.Add(pair.Key, pair.Value);
            return json;
        }
    }
}
