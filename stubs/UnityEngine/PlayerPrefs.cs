// Stand-in for Unity's PlayerPrefs: ints and strings kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        // Loaded on first use, and again when persistentDataPath changes.
        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }
        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : "";
        }
        /// <summary>
        /// Writes the file on every set; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static void Save()
        {
            Dictionary<string, object> v = Values;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(v, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void Forget() { values = null; }
    }
}
