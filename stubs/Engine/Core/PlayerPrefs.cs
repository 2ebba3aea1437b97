// Stand-in for the Unity engine's PlayerPrefs, kept in a JSON file (EngineHost.PlayerPrefsFile), written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Data;   // string, int or float values

        static Dictionary<string, object> Data()
        {
            if (s_Data != null) return s_Data;
            s_Data = new Dictionary<string, object>();
            try
            {
                string file = EngineHost.PlayerPrefsFile;
                if (File.Exists(file))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(file));
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        // {"key": {"t": "int"|"float"|"string", "v": value}}
                        string t = p.Value.GetProperty("t").GetString();
                        var v = p.Value.GetProperty("v");
                        s_Data[p.Name] = t == "int" ? v.GetInt32() : t == "float" ? (object)v.GetSingle() : v.GetString();
                    }
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + EngineHost.PlayerPrefsFile + ": " + e.Message); }
            return s_Data;
        }

        static void Write()
        {
            var d = Data();
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in d)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                        case float f: w.WriteString("t", "float"); w.WriteNumber("v", f); break;
                        default: w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            try
            {
                string file = EngineHost.PlayerPrefsFile;
                string dir = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(file, ms.ToArray());
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + EngineHost.PlayerPrefsFile + ": " + e.Message); }
        }

        static void Set(string key, object value)
        {
            if (key == null) return;
            // Each set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save is called or the application quits.
            lock (s_Lock) { Data()[key] = value; Write(); }
        }
        static T Get<T>(string key, T def)
        {
            lock (s_Lock) return key != null && Data().TryGetValue(key, out var v) && v is T t ? t : def;
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static string GetString(string key) => Get(key, "");

        // forget the in-memory copy; the file is read again on next use
        internal static void Unload() { lock (s_Lock) s_Data = null; }
    }
}
