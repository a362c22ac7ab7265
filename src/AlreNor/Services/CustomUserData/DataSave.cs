/*
 * Keeps the player's values in PlayerPrefs by key. Get and Set test T and use PlayerPrefs' own
 * int, float and string slots for those types, store a bool as int 1 or 0, and write any other
 * type as JSON text in the string slot. Set and Clear each call PlayerPrefs.Save, so every change
 * is flushed as it is made.
 */
using System.Text.Json;
using UnityEngine;

namespace AlreNor.Services.CustomUserData
{
    /// <summary>
    /// The player's saved values over PlayerPrefs: ints, floats, bools and strings as themselves,
    /// anything else (DateTime, serialisable objects and lists) as JSON of its public fields.
    /// </summary>
    public static class DataSave
    {
        /// <summary>
        /// IncludeFields makes public fields take part in the JSON as well as public properties.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static bool Exist(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void Clear(string key)
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        /// <summary>Returns defaultValue when nothing is saved under the key.</summary>
        public static T Get<T>(string key, T defaultValue = default)
        {
            if (!PlayerPrefs.HasKey(key))
                return defaultValue;
            if (typeof(T) == typeof(int))
                return (T)(object)PlayerPrefs.GetInt(key);
            if (typeof(T) == typeof(bool))
                return (T)(object)(PlayerPrefs.GetInt(key) != 0);
            if (typeof(T) == typeof(float))
                return (T)(object)PlayerPrefs.GetFloat(key);
            if (typeof(T) == typeof(string))
                return (T)(object)PlayerPrefs.GetString(key);
            // Text that is not valid JSON for T throws JsonException.
            return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key), Options);
        }

        public static void Set<T>(string key, T value)
        {
            if (typeof(T) == typeof(int))
                PlayerPrefs.SetInt(key, (int)(object)value);
            else if (typeof(T) == typeof(bool))
                PlayerPrefs.SetInt(key, (bool)(object)value ? 1 : 0);
            else if (typeof(T) == typeof(float))
                PlayerPrefs.SetFloat(key, (float)(object)value);
            else if (typeof(T) == typeof(string))
                PlayerPrefs.SetString(key, (string)(object)value);
            else
                PlayerPrefs.SetString(key, JsonSerializer.Serialize(value, Options));
            PlayerPrefs.Save();
        }
    }
}
