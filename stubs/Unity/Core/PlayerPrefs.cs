// Stand-in for UnityEngine.PlayerPrefs, kept in memory and in a JSON file (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values = new();
        private static string file;

        /// <summary>The file of a real run: under the user's local data folder, so another HOME is a fresh install.</summary>
        public static string DefaultFile =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "card-ball-game", "prefs.json");

        internal static void Open(string path)
        {
            file = path;
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Unity keeps prefs in a platform store such as the Windows registry, but this writes
            // the whole dictionary as one JSON object to the file set by Open.
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void SetInt(string key, int value) => values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetFloat(string key, float value) => values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetString(string key, string value) => values[key] = JsonSerializer.SerializeToElement(value);

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
    }
}
