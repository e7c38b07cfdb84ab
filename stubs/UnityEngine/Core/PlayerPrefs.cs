// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // Kept in PlayerPrefs.json in the run's data folder; written by Save and when the application quits.
    public static class PlayerPrefs
    {
        /// <summary>
        /// All three maps sit in one Store, read from the JSON file the first time any call touches
        /// it. Each Set first deletes the key from every map, so a key holds one type at a time; a
        /// Get of another type then gives the default, as in Unity.
        /// </summary>
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store;

        static string file { get { return Path.Combine(Application.dataFolder, "PlayerPrefs.json"); } }

        static Store store
        {
            get
            {
                if (_store == null)
                    _store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                return _store;
            }
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            store.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            store.floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            store.strings[key] = value;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) { return store.ints.TryGetValue(key, out int v) ? v : defaultValue; }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue) { return store.floats.TryGetValue(key, out float v) ? v : defaultValue; }

        public static string GetString(string key) { return GetString(key, ""); }

        // A null key reads as the empty key, as the engine passes it on.
        public static string GetString(string key, string defaultValue) { return store.strings.TryGetValue(key ?? "", out string v) ? v : defaultValue; }

        public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(store)); }
    }
}
