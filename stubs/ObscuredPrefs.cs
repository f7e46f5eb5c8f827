// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs, which is not on this machine: the saved game,
// kept as text in memory for as long as the program runs. Nothing is obscured.
using System.Collections.Generic;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return int.Parse(GetString(key, defaultValue.ToString()));
        }

        public static void SetBool(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return bool.Parse(GetString(key, defaultValue.ToString()));
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }
}
