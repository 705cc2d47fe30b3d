// Stand-in for Unity's PlayerPrefs: typed key/value store kept in Application.persistentDataPath/PlayerPrefs.json (written on every change).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // each value is an int, a float or a string; a key holds one type at a time, as in Unity
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath
        {
            // Unity keeps PlayerPrefs in a per-platform store, such as the Windows registry or a
            // macOS plist. This stub keeps them in one JSON file instead, reloads it whenever
            // persistentDataPath changes, and starts empty if the file is missing.
            get { return Path.Combine(Application.persistentDataPath ?? "", "PlayerPrefs.json"); }
        }

        static void EnsureLoaded()
        {
            string path = FilePath;
            if (path == loadedFrom) return;
            loadedFrom = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        string type = p.Value.GetProperty("type").GetString();
                        JsonElement v = p.Value.GetProperty("value");
                        if (type == "int") values[p.Name] = v.GetInt32();
                        else if (type == "float") values[p.Name] = v.GetSingle();
                        else values[p.Name] = v.GetString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        static void Set(string key, object value)
        {
            EnsureLoaded();
            values[key] = value;
            // Every set rewrites the whole file at once. Unity holds changes in memory until Save
            // is called or the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            object v;
            if (key != null && values.TryGetValue(key, out v) && v is T) return (T)v;
            return defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return key != null && values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            if (key != null && values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            values.Clear();
            Save();
        }

        public static void Save()
        {
            EnsureLoaded();
            string path = FilePath;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int)
                        {
                            w.WriteString("type", "int");
                            w.WriteNumber("value", (int)kv.Value);
                        }
                        else if (kv.Value is float)
                        {
                            w.WriteString("type", "float");
                            w.WriteNumber("value", (float)kv.Value);
                        }
                        else
                        {
                            w.WriteString("type", "string");
                            w.WriteString("value", (string)kv.Value);
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, stream.ToArray());
            }
        }
    }
}
