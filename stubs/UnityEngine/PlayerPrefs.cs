// Stand-in for the Unity engine: player preferences, kept in the file that the host names (EngineLoop.SetDataFolder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string s_File;

        // One line a key: type letter (i, f, s), tab, escaped key, tab, escaped value.
        internal static void Open(string file)
        {
            s_File = Path.GetFullPath(file);
            s_Values.Clear();
            if (!File.Exists(s_File)) return;
            foreach (var line in File.ReadAllLines(s_File, Encoding.UTF8))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                var key = Uri.UnescapeDataString(p[1]);
                var v = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i") s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                else s_Values[key] = v;
            }
        }

        /// <summary>
        /// If Open was never called, Save writes nothing and every value lives only in memory for
        /// this run, whereas Unity always stores the preferences persistently.
        /// </summary>
        public static void Save()
        {
            if (s_File == null) return;
            var sb = new StringBuilder();
            foreach (var kv in s_Values)
            {
                var t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                var v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, sb.ToString(), Encoding.UTF8);
        }

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
    }
}
