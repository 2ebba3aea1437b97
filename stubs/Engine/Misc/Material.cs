// Stand-in for UnityEngine.Material and Shader (names and keywords only).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        // one instance per name
        public static Shader Find(string name)
        {
            // Any name yields a shader here, while Unity returns null for a shader it cannot find.
            if (name == null) return null;
            lock (s_ByName)
            {
                if (!s_ByName.TryGetValue(name, out var s)) s_ByName[name] = s = new Shader(name);
                return s;
            }
        }
    }

    public class Material : Object
    {
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }
}
