// Stand-in for Unity's UnityEngine.PlayerPrefs: values saved to a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static readonly object sync = new object();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again (as a new start of the player does).</summary>
        public static void Reload() { lock (sync) { values = null; } }

        private static void Set(string key, string value)
        {
            lock (sync)
            {
                Values[key] = value;
                // The whole file is rewritten on every set; Unity keeps changes in memory until
                // PlayerPrefs.Save is called or the application quits.
                File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
            }
        }

        private static string Get(string key)
        {
            lock (sync)
            {
                string value;
                return Values.TryGetValue(key, out value) ? value : null;
            }
        }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int result;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float result;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool HasKey(string key) { return Get(key) != null; }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Values.Remove(key))
                {
                    File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
                }
            }
        }
    }
}
