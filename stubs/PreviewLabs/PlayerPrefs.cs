// Replaces PreviewLabs.PlayerPrefs (a third-party save store): values kept in memory and flushed to a readable PlayerPrefs.txt under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
    /// <summary>
    /// The file has one line per key, sorted: type, key and value separated by tabs, e.g.
    /// "int	NormalEvent.oldEventIndex	3". It is read on first use.
    /// </summary>
    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.txt";

        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != UnityEngine.Application.persistentDataPath) Load();
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        /// <summary>Writes every value to the file.</summary>
        public static void Flush()
        {
            var lines = new List<string>();
            var keys = new List<string>(Values.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string key in keys)
            {
                object v = values[key];
                string type = v is int ? "int" : v is float ? "float" : "string";
                string text = v is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : v is int i ? i.ToString(CultureInfo.InvariantCulture) : Escape((string)v);
                lines.Add(type + "\t" + Escape(key) + "\t" + text);
            }
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(FilePath, string.Join("\n", lines) + (lines.Count > 0 ? "\n" : ""), new UTF8Encoding(false));
        }

        /// <summary>Forgets every value (the file follows at the next Flush).</summary>
        public static void DeleteAll()
        {
            Values.Clear();
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            loadedFrom = UnityEngine.Application.persistentDataPath;
            if (!File.Exists(FilePath)) return;
            string[] lines = File.ReadAllText(FilePath, Encoding.UTF8).Replace("\r\n", "\n").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                if (lines[n].Length == 0) continue;
                string[] parts = lines[n].Split('\t');
                string key = Unescape(parts[1]);
                switch (parts[0])
                {
                    case "int":
                        values[key] = int.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        values[key] = float.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                        break;
                    case "string":
                        values[key] = Unescape(parts[2]);
                        break;
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char next = s[++i];
                    sb.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}
