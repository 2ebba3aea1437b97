// Stand-in for the Unity engine's Resources folder loading and its plain assets (TextAsset, Sprite, AudioClip, ScriptableObject).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                var b = m_Bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }     // pixel size read from the PNG header
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }  // seconds, from the WAV header
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            var info = TypeInfo.Get(type);
            foreach (var n in new[] { "Awake", "OnEnable" })
            {
                var m = info.Find(n, 0);
                if (m == null) continue;
                try { m.Invoke(so, null); } catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Only these six extensions are searched, in this order, so a prefab wins over a text file
        /// at the same path. Unity's Resources also loads other imported assets, such as .jpg
        /// images, .ogg audio, or .csv and .xml text assets.
        /// </summary>
        static readonly string[] s_Exts = { ".prefab", ".txt", ".json", ".bytes", ".png", ".wav" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            foreach (var ext in s_Exts)
            {
                var o = LoadFile(path, ext);
                if (o == null) continue;
                var r = Match(o, systemTypeInstance);
                if (r != null) return r;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var l = new List<T>();
            foreach (var o in LoadAll(path, typeof(T))) l.Add((T)o);
            return l.ToArray();
        }
        public static Object[] LoadAll(string path, Type type)
        {
            var l = new List<Object>();
            string dir = Path.Combine(EngineHost.ResourcesRoot, (path ?? "").Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return l.ToArray();
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (Array.IndexOf(s_Exts, ext) < 0) continue;
                string rel = Path.GetRelativePath(EngineHost.ResourcesRoot, f).Replace('\\', '/');
                var o = LoadFile(rel.Substring(0, rel.Length - ext.Length), ext);
                var r = o == null ? null : Match(o, type);
                if (r != null) l.Add(r);
            }
            return l.ToArray();
        }

        // asset (or, for a prefab and a component type, its root component) when it fits the type
        static Object Match(Object o, Type t)
        {
            if (t == null || t.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }

        static Object LoadFile(string path, string ext)
        {
            string key = path + ext;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var cached)) return cached;
            }
            string file = Path.Combine(EngineHost.ResourcesRoot, key);
            if (!File.Exists(file)) return null;
            Object o;
            string name = Path.GetFileName(path);
            switch (ext)
            {
                case ".prefab": o = PrefabLoader.LoadAsset(file, path); break;
                case ".png": o = LoadSprite(file); break;
                case ".wav": o = LoadClip(file); break;
                default: o = new TextAsset(File.ReadAllBytes(file)); break;
            }
            if (o == null) return null;
            o.m_Name = name;
            lock (s_Cache) s_Cache[key] = o;
            return o;
        }

        static Sprite LoadSprite(string file)
        {
            int w = 0, h = 0;
            try
            {
                var b = new byte[24];
                using (var fs = File.OpenRead(file)) if (fs.Read(b, 0, 24) == 24 && b[1] == (byte)'P' && b[2] == (byte)'N')
                    {
                        w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                        h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                    }
            }
            catch (IOException) { }
            // Every .png becomes a Sprite that knows only its pixel size. In Unity an image loads
            // as a Texture2D unless it is imported as a sprite, and a Sprite also carries its
            // texture.
            return new Sprite { rect = new Rect(0, 0, w, h) };
        }

        // reads the "fmt " and "data" chunks of a RIFF/WAVE file for the clip length
        static AudioClip LoadClip(string file)
        {
            // Only the clip length is filled in here. Unity's AudioClip also reports channels,
            // frequency and sample count and holds the audio data.
            var clip = new AudioClip();
            try
            {
                var b = File.ReadAllBytes(file);
                int channels = 0, rate = 0, bits = 0, pos = 12;
                while (b.Length >= 12 && pos + 8 <= b.Length)
                {
                    string id = Encoding.ASCII.GetString(b, pos, 4);
                    int size = BitConverter.ToInt32(b, pos + 4);
                    if (id == "fmt " && pos + 24 <= b.Length)
                    {
                        channels = BitConverter.ToInt16(b, pos + 10);
                        rate = BitConverter.ToInt32(b, pos + 12);
                        bits = BitConverter.ToInt16(b, pos + 22);
                    }
                    else if (id == "data" && channels > 0 && rate > 0 && bits > 0)
                    {
                        int n = Math.Min(size, b.Length - pos - 8) / (channels * bits / 8);
                        clip.length = (float)n / rate;
                        break;
                    }
                    pos += 8 + size + (size & 1);
                }
            }
            catch (Exception) { }
            return clip;
        }

        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); PrefabLoader.ClearTypes(); }
    }
}
