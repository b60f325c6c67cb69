// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value settings kept in a file in the player's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values exist in this stub; Unity's PlayerPrefs also stores floats
    /// through SetFloat and GetFloat.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Open(string folder)
        {
            lock (values)
            {
                values.Clear();
                file = Path.Combine(folder, "PlayerPrefs.txt");
                if (!File.Exists(file)) return;
                foreach (var line in File.ReadAllLines(file))
                {
                    var p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                    if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else values[key] = v;
                }
            }
        }

        static void Set(string key, object value) { lock (values) values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) { lock (values) return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (values) return values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (values) values.Remove(key); Save(); }

        // Written on every change as well, so settings survive a killed player as on a device.
        public static void Save()
        {
            lock (values)
            {
                if (file == null) return;
                var sb = new StringBuilder();
                foreach (var kv in values)
                {
                    string type = kv.Value is int ? "i" : "s";
                    string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, sb.ToString());
            }
        }
    }
}
