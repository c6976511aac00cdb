// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): int, float and string values kept in
// <persistentDataPath>/playerprefs.json ({"ints":{..},"floats":{..},"strings":{..}}), loaded on first use and on
// Engine.Reset, written on every change and on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        internal static bool s_NoSave;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                if (s_Store == null) Reload();
                return s_Store;
            }
        }

        internal static void Reload()
        {
            string path = FilePath;
            s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
        }

        public static void Save()
        {
            if (s_NoSave) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        /// <summary>
        /// Every Set and DeleteKey writes the whole store to disk at once, while Unity keeps
        /// changes in memory until Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            DeleteKeyInMemory(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKeyInMemory(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            DeleteKeyInMemory(key);
            Data.strings[key] = value;
            Save();
        }

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            DeleteKeyInMemory(key);
            Save();
        }

        static void DeleteKeyInMemory(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }
    }
}
