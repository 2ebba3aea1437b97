// Stand-in for the Unity engine's prefab assets: parses the plain-text .prefab format (see DESIGN.md) and builds objects from it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal sealed class PrefabNode
    {
        internal string name, tag, prefab;
        internal bool active = true;
        internal int layer;
        internal Vector3? pos, rot, scale;
        internal readonly List<PrefabComp> comps = new List<PrefabComp>();
        internal readonly List<PrefabNode> children = new List<PrefabNode>();
    }

    internal sealed class PrefabComp
    {
        internal string type;
        internal Type resolved;
        internal int line;
        internal readonly List<PrefabField> fields = new List<PrefabField>();
    }

    internal sealed class PrefabField
    {
        internal string name, value;
        internal int line;
        // resolved on first use
        internal Type owner, type;
        internal FieldInfo field;
        internal PropertyInfo prop;
        internal bool isConst;          // value independent of the instance and immutable: converted once
        internal object constant;
    }

    internal static class PrefabLoader
    {
        static readonly HashSet<string> s_Loading = new HashSet<string>();
        static readonly Regex s_Flag = new Regex(@"\s+(inactive|layer=\S+|tag=\S+|(?:pos|scale|rot)=\([^)]*\))$", RegexOptions.Compiled);

        // parses the file and builds the asset template (never runs)
        internal static GameObject LoadAsset(string file, string path)
        {
            if (!s_Loading.Add(path)) { Debug.LogError("Prefab " + path + " references itself"); return null; }
            try
            {
                var root = Parse(File.ReadAllLines(file), path);
                return root == null ? null : Build(root, true, null);
            }
            finally { s_Loading.Remove(path); }
        }

        // ---- parsing ----
        static PrefabNode Parse(string[] lines, string prefab)
        {
            // Prefabs are read from an indented text format: '- name flags' lines for objects, '+
            // Type' lines for components, and 'name: value' field lines indented under a
            // component. Unity stores prefabs as YAML documents linked by file IDs, so real Unity
            // prefab files cannot be read here.
            PrefabNode root = null;
            var stack = new List<(int indent, PrefabNode node)>();
            PrefabComp comp = null; int compIndent = -1;
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = StripComment(lines[i]);
                string text = raw.Trim();
                if (text.Length == 0) continue;
                int indent = raw.Length - raw.TrimStart(' ').Length;
                int ln = i + 1;
                if (text.StartsWith("- ") || text == "-")
                {
                    var node = ParseObjectLine(text.Substring(1).Trim(), prefab, ln);
                    while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0)
                    {
                        if (root != null) { Error(prefab, ln, "a second root object"); continue; }
                        root = node;
                    }
                    else stack[stack.Count - 1].node.children.Add(node);
                    stack.Add((indent, node));
                    comp = null;
                }
                else if (text.StartsWith("+ "))
                {
                    while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0) { Error(prefab, ln, "component line outside an object"); continue; }
                    comp = new PrefabComp { type = text.Substring(2).Trim(), line = ln };
                    compIndent = indent;
                    stack[stack.Count - 1].node.comps.Add(comp);
                }
                else
                {
                    int c = text.IndexOf(':');
                    if (comp == null || indent <= compIndent || c <= 0) { Error(prefab, ln, "unexpected line '" + text + "'"); continue; }
                    comp.fields.Add(new PrefabField { name = text.Substring(0, c).Trim(), value = text.Substring(c + 1).Trim(), line = ln });
                }
            }
            if (root == null) Error(prefab, 0, "no root object");
            return root;
        }

        // drops a trailing " # comment" outside quotes (colors like #RRGGBB have no space after '#')
        static string StripComment(string s)
        {
            bool q = false;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && q) { i++; continue; }
                if (ch == '"') q = !q;
                else if (ch == '#' && !q && (i == 0 || char.IsWhiteSpace(s[i - 1])) && (i + 1 >= s.Length || char.IsWhiteSpace(s[i + 1])))
                    return s.Substring(0, i).TrimEnd();
                else if (ch == '#' && !q && s.Substring(0, i).Trim().Length == 0) return "";
            }
            return s;
        }

        static PrefabNode ParseObjectLine(string text, string prefab, int ln)
        {
            var n = new PrefabNode { prefab = prefab };
            Match m;
            while ((m = s_Flag.Match(text)).Success)
            {
                string f = m.Groups[1].Value;
                text = text.Substring(0, m.Index);
                if (f == "inactive") n.active = false;
                else if (f.StartsWith("layer=")) n.layer = int.Parse(f.Substring(6), CultureInfo.InvariantCulture);
                else if (f.StartsWith("tag=")) n.tag = f.Substring(4);
                else
                {
                    var v = Floats(f.Substring(f.IndexOf('=') + 1));
                    var vec = new Vector3(v.Length > 0 ? v[0] : 0, v.Length > 1 ? v[1] : 0, v.Length > 2 ? v[2] : 0);
                    if (f.StartsWith("pos")) n.pos = vec; else if (f.StartsWith("rot")) n.rot = vec;
                    else n.scale = v.Length == 2 ? new Vector3(vec.x, vec.y, 1) : vec;
                }
            }
            n.name = text.Trim();
            return n;
        }

        static void Error(string prefab, int line, string msg) => Debug.LogError("Prefab " + prefab + " line " + line + ": " + msg);

        // ---- building ----
        // creates every object and component, sets fields, then persistent calls, then activates
        // (place: parents/positions the new root before activation)
        internal static GameObject Build(PrefabNode rootNode, bool asset, Action<GameObject> place)
        {
            var objects = new List<(PrefabNode node, GameObject go)>();
            var root = Create(rootNode, asset, null, objects);
            root.m_ActiveSelf = false;
            root.m_ActiveInHierarchy = false;

            var comps = new List<(PrefabComp pc, Component c, PrefabNode node)>();
            foreach (var (node, go) in objects)
                foreach (var pc in node.comps)
                {
                    // Component types are looked up by full or bare class name among all loaded
                    // Component subclasses. When several types share a bare name, one in a
                    // UnityEngine namespace is preferred. Unity instead links a script on a prefab
                    // to its type through the script asset's GUID, not through a type name.
                    var t = pc.resolved ??= FindType(pc.type);
                    if (t == null) { if (asset) Error(node.prefab, pc.line, "unknown component type " + pc.type); continue; }
                    var c = go.AddComponent(t);
                    if (c != null) comps.Add((pc, c, node));
                }
            // local TRS after a possible RectTransform swap
            foreach (var (node, go) in objects)
            {
                if (node.pos.HasValue) go.m_Transform.localPosition = node.pos.Value;
                if (node.rot.HasValue) go.m_Transform.localRotation = Quaternion.Euler(node.rot.Value);
                if (node.scale.HasValue) go.m_Transform.localScale = node.scale.Value;
            }

            var calls = new List<Action>();
            foreach (var (pc, c, node) in comps)
                foreach (var pf in pc.fields)
                {
                    try { SetField(c, pf, root, calls); }
                    catch (Exception e) { if (asset) Error(node.prefab, pf.line, pf.name + ": " + e.Message); }
                }
            foreach (var a in calls) a();

            place?.Invoke(root);
            root.m_ActiveSelf = rootNode.active;
            Lifecycle.RefreshActive(root);
            return root;
        }

        static GameObject Create(PrefabNode node, bool asset, GameObject parent, List<(PrefabNode, GameObject)> list)
        {
            var go = new GameObject(node.name, asset);
            go.m_ActiveInHierarchy = false;     // staged: the root is activated last
            go.m_Layer = node.layer;
            if (node.tag != null) go.m_Tag = node.tag;
            go.m_Prefab = parent == null ? node : null;
            list.Add((node, go));
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
                go.m_ActiveSelf = node.active;
            }
            foreach (var ch in node.children) Create(ch, asset, go, list);
            return go;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static int s_AsmCount;

        // script assemblies may not be loaded yet: load what engine-using assemblies reference
        static bool LoadScriptAssemblies()
        {
            bool any = false;
            var engine = typeof(Object).Assembly.GetName().Name;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var refs = asm.GetReferencedAssemblies();
                if (asm != typeof(Object).Assembly && !Array.Exists(refs, r => r.Name == engine)) continue;
                foreach (var r in refs)
                {
                    if (Array.Exists(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == r.Name)) continue;
                    try { Assembly.Load(r); any = true; } catch (Exception) { }
                }
            }
            return any;
        }
        internal static void ClearTypes() { lock (s_Types) s_Types.Clear(); }
        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                if (asms.Length != s_AsmCount) { s_AsmCount = asms.Length; s_Types.Clear(); }   // new assemblies: retry misses
                if (s_Types.TryGetValue(name, out var t)) return t;
                if (LoadScriptAssemblies()) asms = AppDomain.CurrentDomain.GetAssemblies();
                var found = new List<Type>();
                foreach (var asm in asms)
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var ty in types)
                        if (ty != null && typeof(Component).IsAssignableFrom(ty) && (ty.FullName == name || ty.Name == name))
                        {
                            if (ty.FullName == name) { s_Types[name] = ty; return ty; }
                            found.Add(ty);
                        }
                }
                t = found.Find(x => x.Namespace != null && x.Namespace.StartsWith("UnityEngine")) ?? (found.Count > 0 ? found[0] : null);
                s_Types[name] = t;      // misses cached too (Reset clears)
                return t;
            }
        }

        // ---- fields ----
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void SetField(Component c, PrefabField pf, GameObject root, List<Action> calls)
        {
            string value = pf.value;
            if (pf.owner != c.GetType())
            {
                pf.owner = c.GetType(); pf.type = null; pf.field = null; pf.prop = null; pf.isConst = false;
                for (var t = c.GetType(); t != null && pf.type == null; t = t.BaseType)
                {
                    // Non-public fields and writable properties are filled as well. Unity's
                    // serializer fills only public or [SerializeField] fields of a script and
                    // never calls C# property setters.
                    pf.field = t.GetField(pf.name, Inst | BindingFlags.DeclaredOnly);
                    if (pf.field != null) { pf.type = pf.field.FieldType; break; }
                    var p = t.GetProperty(pf.name, Inst | BindingFlags.DeclaredOnly);
                    if (p != null && p.GetIndexParameters().Length == 0) { pf.prop = p; pf.type = p.PropertyType; }
                }
                if (pf.type == null) { pf.owner = null; throw new Exception("unknown field on " + c.GetType().Name); }
            }
            Type type = pf.type;
            object Get() => pf.field != null ? pf.field.GetValue(c) : pf.prop.CanRead ? pf.prop.GetValue(c) : null;
            bool canSet = pf.field != null || pf.prop.CanWrite;
            void Set(object v) { if (pf.field != null) pf.field.SetValue(c, v); else pf.prop.SetValue(c, v); }

            // persistent calls: "@path Type.Method" (or a list of them) on a UnityEvent-like field
            if (!IsReference(type) && !IsCollection(type) && (value.StartsWith("@") || value.StartsWith("[")))
            {
                var items = value.StartsWith("[") ? SplitList(value) : new List<string> { value };
                object ev = Get();
                if (ev == null)
                {
                    if (!canSet) throw new Exception("event field is null and read-only");
                    ev = Activator.CreateInstance(type, true);
                    Set(ev);
                }
                var add = ev.GetType().GetMethod("AddPersistentCall", Inst, null, new[] { typeof(Object), typeof(string) }, null);
                if (add == null) throw new Exception(type.Name + " has no AddPersistentCall");
                foreach (var item in items)
                {
                    int sp = item.IndexOf(' ');
                    if (sp < 0) throw new Exception("persistent call needs '@path Type.Method'");
                    var target = Resolve(root, item.Substring(1, sp - 1));
                    string tm = item.Substring(sp + 1).Trim();
                    int dot = tm.LastIndexOf('.');
                    string tname = tm.Substring(0, dot), method = tm.Substring(dot + 1);
                    Object obj = tname == "GameObject" ? (Object)target : target.GetComponent(FindType(tname) ?? throw new Exception("unknown type " + tname));
                    if (obj == null) throw new Exception(tname + " not found on " + target.name);
                    calls.Add(() => { try { add.Invoke(ev, new object[] { obj, method }); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); } });
                }
                return;
            }
            if (!canSet) throw new Exception("read-only");
            if (pf.isConst) { Set(pf.constant); return; }
            object val = Convert(value, type, root);
            // immutable and not pointing into the instance: reuse next time
            if (!value.StartsWith("@") && (val == null || val is string || val is Object || val.GetType().IsValueType))
            { pf.isConst = true; pf.constant = val; }
            Set(val);
        }

        static bool IsReference(Type t) => typeof(Object).IsAssignableFrom(t);
        static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static GameObject Resolve(GameObject root, string path)
        {
            if (path == "." || path == "") return root;
            if (path.StartsWith("./")) path = path.Substring(2);
            var t = root.m_Transform.Find(path);
            if (t == null) throw new Exception("no object at @" + path);
            return t.gameObject;
        }

        internal static object Convert(string v, Type type, GameObject root)
        {
            v = v.Trim();
            if (v == "null") return null;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.StartsWith("[") ? SplitList(v) : new List<string> { v };
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], et, root), i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var it in items) list.Add(Convert(it, et, root));
                return list;
            }
            if (v.StartsWith("@"))
            {
                var go = Resolve(root, v.Substring(1));
                if (type == typeof(GameObject) || type == typeof(Object) || type == typeof(object)) return go;
                if (typeof(Component).IsAssignableFrom(type))
                    return go.GetComponent(type) ?? throw new Exception(type.Name + " not found on " + go.name);
                throw new Exception("cannot convert @" + v + " to " + type.Name);
            }
            if (v.StartsWith("res:"))
            {
                var o = Resources.Load(v.Substring(4), typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
                if (o == null) throw new Exception("resource not found: " + v.Substring(4));
                return o;
            }
            if (v.StartsWith("\""))
                return Cast(JsonSerializer.Deserialize<string>(v), type);
            if (type == typeof(bool)) return v == "true" ? true : v == "false" ? false : throw new Exception("bad bool " + v);
            if (type.IsEnum)
                return int.TryParse(v, out int ei) ? Enum.ToObject(type, ei) : Enum.Parse(type, v);
            if (v.StartsWith("#") && (type == typeof(Color) || type == typeof(Color32)))
            {
                string h = v.Substring(1);
                byte B(int i) => byte.Parse(h.Substring(i, 2), NumberStyles.HexNumber);
                var c32 = new Color32(B(0), B(2), B(4), h.Length >= 8 ? B(6) : (byte)255);
                return type == typeof(Color) ? (object)(Color)c32 : c32;
            }
            if (v.StartsWith("("))
            {
                var f = Floats(v);
                float F(int i) => i < f.Length ? f[i] : 0f;
                if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (type == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
                if (type == typeof(Color)) return new Color(F(0), F(1), F(2), f.Length > 3 ? f[3] : 1f);
                if (type == typeof(Color32)) return new Color32((byte)F(0), (byte)F(1), (byte)F(2), f.Length > 3 ? (byte)f[3] : (byte)255);
                if (type == typeof(Quaternion)) return f.Length == 4 ? new Quaternion(F(0), F(1), F(2), F(3)) : Quaternion.Euler(F(0), F(1), F(2));
                if (type == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
                // any type with a constructor of that many numbers (e.g. RectOffset)
                foreach (var ctor in type.GetConstructors(Inst))
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length != f.Length) continue;
                    var args = new object[ps.Length];
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                    {
                        var pt = ps[i].ParameterType;
                        if (pt == typeof(int)) args[i] = (int)Math.Round(f[i]);
                        else if (pt == typeof(float)) args[i] = f[i];
                        else if (pt == typeof(double)) args[i] = (double)f[i];
                        else ok = false;
                    }
                    if (ok) return ctor.Invoke(args);
                }
                throw new Exception("cannot convert " + v + " to " + type.Name);
            }
            if (type == typeof(string) || type == typeof(object)) return v;
            return Cast(v, type);
        }

        static object Cast(string s, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type.IsEnum) return Enum.Parse(type, s);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        static float[] Floats(string tuple)
        {
            var parts = tuple.Trim().TrimStart('(').TrimEnd(')').Split(',');
            var r = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++) r[i] = float.Parse(parts[i].Trim().TrimEnd('f'), CultureInfo.InvariantCulture);
            return r;
        }

        // "[a, (b, c), "d, e"]" -> top-level items
        static List<string> SplitList(string v)
        {
            var items = new List<string>();
            string inner = v.Trim();
            inner = inner.Substring(1, inner.Length - (inner.EndsWith("]") ? 2 : 1));
            int depth = 0, start = 0; bool q = false;
            for (int i = 0; i < inner.Length; i++)
            {
                char ch = inner[i];
                if (q) { if (ch == '\\') i++; else if (ch == '"') q = false; continue; }
                if (ch == '"') q = true;
                else if (ch == '(' || ch == '[') depth++;
                else if (ch == ')' || ch == ']') depth--;
                else if (ch == ',' && depth == 0) { items.Add(inner.Substring(start, i - start).Trim()); start = i + 1; }
            }
            string last = inner.Substring(start).Trim();
            if (last.Length > 0 || items.Count > 0) items.Add(last);
            return items;
        }
    }
}
