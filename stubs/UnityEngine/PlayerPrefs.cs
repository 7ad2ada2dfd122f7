// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Saved settings kept in a text file (FilePath; from GAME_PREFS_FILE, else playerprefs.txt in
    /// the working directory). Every Set writes the file through.
    /// </summary>
    public static class PlayerPrefs
    {
        static string filePath = Environment.GetEnvironmentVariable("GAME_PREFS_FILE") is string env && env.Length > 0 ? env : "playerprefs.txt";
        static Dictionary<string, object> cache;

        public static string FilePath { get { return filePath; } set { filePath = value; cache = null; } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache == null) Load();
                return cache;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            // Writes the file at once, as DeleteAll also does, unlike Unity, which writes prefs to
            // disk only on Save or when the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        /// <summary>Lines "TYPE\tKEY\tVALUE" (i, f or s) with \\, \t, \n and \r escaped.</summary>
        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Prefs)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, text.ToString());
        }

        static void Load()
        {
            cache = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return;
            foreach (var line in File.ReadAllLines(filePath))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) cache[key] = i;
                else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) cache[key] = f;
                else if (parts[0] == "s") cache[key] = value;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    result.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else result.Append(c);
            }
            return result.ToString();
        }
    }
}
