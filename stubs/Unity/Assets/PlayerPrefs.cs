// Stand-in for Unity's PlayerPrefs (UnityEngine): string keys kept in the JSON file UnityHost.PlayerPrefsPath (in memory when unset).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        // Loaded on first use (again when the path setting changes).
        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != UnityHost.PlayerPrefsPath)
                {
                    loadedFrom = UnityHost.PlayerPrefsPath;
                    values = !string.IsNullOrEmpty(loadedFrom) && File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every set writes the whole file at once in this stub, whereas Unity keeps changes in
            // memory until Save or a normal quit.
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            if (!string.IsNullOrEmpty(UnityHost.PlayerPrefsPath))
            {
                File.WriteAllText(UnityHost.PlayerPrefsPath, JsonSerializer.Serialize(Values));
            }
        }
    }
}
