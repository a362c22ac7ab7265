/*
 * Keeps keyed values with their cache time and lifetime, in a dictionary by file path and, unless
 * writeOnFiles is false, in a file holding {"time","lifetime","value"}. Each Cache method turns
 * its value into a JSONNode and goes through Write. Each read goes through Read, which loads the
 * file on the run's first miss and returns null once the entry has expired. GetOne and GetValue
 * hand back the entry's live object when it already has the asked type, and otherwise build one
 * from the JSON and keep it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.DevTools.Cache
{
    public enum TIME_UNIT
    {
        Seconds,
        Hours,
        Days
    }

    /// <summary>
    /// Cached values, each kept with the time it was cached (ms) and an optional lifetime
    /// (negative: forever); an expired entry reads as missing. The object itself is kept in memory for
    /// this run (an entry read from disk too, with the object its first read builds), and reads give
    /// back that same object; unless writeOnFiles is false, it is also written
    /// as JSON to a file under persistentDataPath, so it outlives a restart.
    /// </summary>
    public static class DataCache
    {
        private class Entry
        {
            /// <summary>
            /// Null for an entry loaded from disk until a typed read builds it; a read under a
            /// different type replaces it.
            /// </summary>
            public object Value;
            public JSONNode Json;
            public long Time;
            public long LifeTime;
        }

        /// <summary>Entries kept for this run, by their file path, so each device folder has its own.</summary>
        private static readonly Dictionary<string, Entry> InMemory = new Dictionary<string, Entry>();
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Now, in milliseconds since 1970 (UTC).</summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static bool HasDataKey(string key)
        {
            return Read(key) != null;
        }

        public static JSONObject GetJSONObject(string key)
        {
            return Read(key)?.Json.AsObject;
        }

        public static T GetOne<T>(string key) where T : JSONBasedClass, new()
        {
            Entry entry = Read(key);
            if (entry == null)
                return null;
            if (entry.Value is T value)
                return value;
            T item = new T();
            item.Init(entry.Json.AsObject);
            entry.Value = item;
            return item;
        }

        public static T GetValue<T>(string key, T defaultValue = default)
        {
            Entry entry = Read(key);
            if (entry == null)
                return defaultValue;
            // A Value of another type is rebuilt from the JSON: an int 5 read as long deserialises
            // "5" to 5L and replaces the int, so a later int read rebuilds it again.
            if (!(entry.Value is T value))
                entry.Value = value = JsonSerializer.Deserialize<T>(entry.Json.ToString(), Options);
            return value;
        }

        public static void CacheJSONObject(string key, JSONObject value, double lifeTime = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds, bool writeOnFiles = true)
        {
            Write(key, value, value, lifeTime, timeUnit, writeOnFiles);
        }

        public static void CacheOne<T>(string key, T value, double lifeTime = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds, bool writeOnFiles = true) where T : JSONBasedClass
        {
            Write(key, value, value.ToJSON(), lifeTime, timeUnit, writeOnFiles);
        }

        public static void CacheList<T>(string key, List<T> values, double lifeTime = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds, bool writeOnFiles = true) where T : JSONBasedClass
        {
            Write(key, values, values.ConvertIntoJSONArray(), lifeTime, timeUnit, writeOnFiles);
        }

        public static void CacheValue<T>(string key, T value, double lifeTime = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds, bool writeOnFiles = true)
        {
            Write(key, value, JSONNode.Parse(JsonSerializer.Serialize(value, Options)), lifeTime, timeUnit, writeOnFiles);
        }

        private static void Write(string key, object value, JSONNode json, double lifeTime, TIME_UNIT timeUnit, bool writeOnFiles)
        {
            Entry entry = new Entry
            {
                Value = value,
                Json = json,
                Time = GetTimeStamp(),
                LifeTime = lifeTime < 0 ? -1 : (long)(lifeTime * Milliseconds(timeUnit))
            };
            string path = PathOf(key);
            InMemory[path] = entry;
            // The old file is removed even when writeOnFiles is false, so a restart cannot bring
            // back the older value.
            if (File.Exists(path))
                File.Delete(path);
            if (!writeOnFiles)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The long timestamp and lifetime reach JSONNumber through the implicit double
            // operator.
            File.WriteAllText(path, new JSONObject { { "time", entry.Time }, { "lifetime", entry.LifeTime }, { "value", json } }.ToString());
        }

        private static Entry Read(string key)
        {
            string path = PathOf(key);
            // Memory wins over the file, so an entry cached only in memory is seen for the rest of
            // the run.
            if (!InMemory.TryGetValue(path, out Entry entry) && File.Exists(path))
            {
                JSONNode stored = JSONNode.Parse(File.ReadAllText(path));
                entry = InMemory[path] = new Entry { Json = stored["value"], Time = stored["time"], LifeTime = stored["lifetime"] };
            }
            // && binds before ||: with Time 1000 and LifeTime 5000 the entry is still read at 6000
            // and missing from 6001. An expired entry stays in memory and on disk.
            if (entry == null || entry.LifeTime >= 0 && GetTimeStamp() - entry.Time > entry.LifeTime)
                return null;
            return entry;
        }

        private static string PathOf(string key)
        {
            // Key "user" maps to persistentDataPath/DataCache/user.json; a key with path
            // separators makes subfolders, which Write creates.
            return Path.Combine(Application.persistentDataPath, "DataCache", key + ".json");
        }

        private static double Milliseconds(TIME_UNIT unit)
        {
            switch (unit)
            {
                case TIME_UNIT.Hours: return 3600000;
                case TIME_UNIT.Days: return 86400000;
                default: return 1000;
            }
        }
    }
}
