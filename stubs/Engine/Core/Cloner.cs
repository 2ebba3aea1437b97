// Stand-in for the Unity engine's Instantiate: builds prefab assets from their file, deep-clones live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is object && parent.m_Destroyed) parent = null;
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null) return CloneAsset(original);

            GameObject clone;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (srcGo.m_IsAsset && srcGo.m_Prefab != null)
            {
                clone = PrefabLoader.Build(srcGo.m_Prefab, false, g =>
                {
                    g.m_Name = srcGo.m_Name + "(Clone)";
                    Place(g, srcGo, parent, worldStays, pos, rot);
                });
                MapHierarchy(srcGo, clone, map);
            }
            else
            {
                clone = CloneHierarchy(srcGo, map);
                clone.m_Name = srcGo.m_Name + "(Clone)";
                Place(clone, srcGo, parent, worldStays, pos, rot);
                clone.m_ActiveSelf = srcGo.m_ActiveSelf;
                Lifecycle.RefreshActive(clone);
            }
            if (original is GameObject) return clone;
            return map.TryGetValue(original, out var mapped) ? (Object)mapped : null;
        }

        // parent and position the new root
        static void Place(GameObject clone, GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            var t = clone.m_Transform;
            if (parent != null)
            {
                if (worldStays && !pos.HasValue)
                {
                    // keep the original's world pose
                    Vector3 wp = src.m_Transform.position; Quaternion wr = src.m_Transform.rotation; Vector3 ws = src.m_Transform.lossyScale;
                    t.SetParent(parent, false);
                    t.rotation = wr; t.position = wp;
                    Vector3 ps = parent.lossyScale;
                    t.m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
                }
                else t.SetParent(parent, false);
            }
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
        }

        // pairs objects and components of the asset with those of a fresh build (same structure)
        static void MapHierarchy(GameObject a, GameObject b, Dictionary<Object, Object> map)
        {
            map[a] = b;
            for (int i = 0; i < a.m_Components.Count && i < b.m_Components.Count; i++) map[a.m_Components[i]] = b.m_Components[i];
            for (int i = 0; i < a.m_Transform.m_Children.Count && i < b.m_Transform.m_Children.Count; i++)
                MapHierarchy(a.m_Transform.m_Children[i].m_GameObject, b.m_Transform.m_Children[i].m_GameObject, map);
        }

        // ---- deep clone of a live (or built) hierarchy ----
        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component s, Component d)>();
            var root = Create(src, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            return root;
        }

        static GameObject Create(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name);
            go.m_Layer = src.m_Layer; go.m_Tag = src.m_Tag;
            go.m_ActiveSelf = parent == null ? false : src.m_ActiveSelf;
            go.m_ActiveInHierarchy = false;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            map[src] = go;
            foreach (var c in src.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                Component d;
                if (c is Transform st)
                {
                    if (st is RectTransform srt)
                    {
                        var rt = go.AddComponent<RectTransform>();
                        rt.m_AnchorMin = srt.m_AnchorMin; rt.m_AnchorMax = srt.m_AnchorMax; rt.m_AnchoredPosition = srt.m_AnchoredPosition;
                        rt.m_SizeDelta = srt.m_SizeDelta; rt.m_Pivot = srt.m_Pivot; rt.m_PosZ = srt.m_PosZ;
                    }
                    else go.m_Transform.m_LocalPosition = st.m_LocalPosition;
                    go.m_Transform.m_LocalRotation = st.m_LocalRotation;
                    go.m_Transform.m_LocalScale = st.m_LocalScale;
                    map[st] = go.m_Transform;
                    continue;
                }
                d = Lifecycle.CreateComponent(go, c.GetType(), false);
                if (d == null) continue;
                if (c is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in src.m_Transform.m_Children.ToArray())
                if (!ch.m_GameObject.m_Destroyed) Create(ch.m_GameObject, go, map, pairs);
            return go;
        }

        // Unity copies serialized fields: engine stand-in types keep all their fields except [NonSerialized];
        // script types copy public or [SerializeField] fields. Only copyable values are taken.
        static List<FieldInfo> FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var l)) return l;
                l = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (var f in t.GetFields(Inst))
                    {
                        if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                        if (!Copyable(f.FieldType)) continue;
                        l.Add(f);
                    }
                }
                s_Fields[type] = l;
                return l;
            }
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Any struct counts as copyable in this stub, while Unity copies only its own built-in
            // structs and those marked [Serializable].
            if (t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and lists of lists pass this check and are copied in this stub, unlike
            // Unity, which does not serialize nested collections and so leaves them empty in the
            // clone.
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }
        static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            for (var b = t; b != null; b = b.BaseType) if (b.Namespace == "UnityEngine.Events") return true;   // UnityEvent and kin
            return false;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsOf(src.GetType()))
            {
                try { f.SetValue(dst, CopyValue(f.GetValue(src), map, 0)); }
                catch (Exception e) { Debug.LogWarning("Instantiate: could not copy " + src.GetType().Name + "." + f.Name + ": " + e.Message); }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // Null lists, arrays and [Serializable] class fields stay null in this stub;
                // Unity's clone gets an empty collection or a default-constructed instance for
                // them instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var et = a.GetType().GetElementType();
                    var na = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 8 || !IsSerializableClass(t)) return v;
            // [Serializable] class (e.g. a UnityEvent): copied by value, all copyable fields
            var n = Activator.CreateInstance(t, true);
            // Every instance field of a [Serializable] class is copied here, private ones without
            // [SerializeField] included, unlike Unity, which copies only public or
            // [SerializeField] fields.
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Inst))
                    if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Copyable(f.FieldType))
                        f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                    else if (f.IsInitOnly && !f.IsLiteral && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && Copyable(f.FieldType))
                    {
                        // readonly list field: refill the instance the constructor made
                        var dl = (IList)f.GetValue(n); var sl = (IList)f.GetValue(v);
                        if (dl != null && sl != null) { dl.Clear(); foreach (var x in sl) dl.Add(CopyValue(x, map, depth + 1)); }
                    }
            return n;
        }

        // ScriptableObject, TextAsset and other non-scene objects: shallow field copy
        static Object CloneAsset(Object original)
        {
            // Arrays, lists and class instances end up shared with the original in this stub, and
            // non-serialized fields are copied too; Unity gives the clone its own copies of
            // serialized collections and does not copy non-serialized fields.
            var t = original.GetType();
            var n = (Object)Activator.CreateInstance(t, true);
            for (var bt = t; bt != null && bt != typeof(Object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Inst))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(n, f.GetValue(original));
            n.m_Name = original.m_Name + "(Clone)";
            return n;
        }
    }
}
