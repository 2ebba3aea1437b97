// Stand-in for the Unity engine's object registry and script lifecycle (Awake/OnEnable/Start/Update/.../OnDestroy, messages, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Per-type cache of the script callbacks it declares (through its base classes, any visibility).
    internal sealed class TypeInfo
    {
        static readonly Dictionary<Type, TypeInfo> s_Cache = new Dictionary<Type, TypeInfo>();
        static readonly object s_Lock = new object();
        readonly Type m_Type;
        readonly Dictionary<(string, int), MethodInfo> m_Methods = new Dictionary<(string, int), MethodInfo>();
        internal MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy,
            OnApplicationFocus, OnApplicationPause, OnApplicationQuit;

        TypeInfo(Type t)
        {
            m_Type = t;
            Awake = Find("Awake", 0); OnEnable = Find("OnEnable", 0); OnDisable = Find("OnDisable", 0);
            Start = Find("Start", 0); Update = Find("Update", 0); FixedUpdate = Find("FixedUpdate", 0);
            LateUpdate = Find("LateUpdate", 0); OnDestroy = Find("OnDestroy", 0);
            OnApplicationFocus = Find("OnApplicationFocus", 1); OnApplicationPause = Find("OnApplicationPause", 1);
            OnApplicationQuit = Find("OnApplicationQuit", 0);
        }

        internal static TypeInfo Get(Type t)
        {
            lock (s_Lock)
            {
                if (!s_Cache.TryGetValue(t, out var info)) s_Cache[t] = info = new TypeInfo(t);
                return info;
            }
        }

        // method with that name and exactly argc parameters, most derived first
        internal MethodInfo Find(string name, int argc)
        {
            lock (m_Methods)
            {
                if (m_Methods.TryGetValue((name, argc), out var m)) return m;
                for (var t = m_Type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == argc && !mi.ContainsGenericParameters) { m = mi; break; }
                m_Methods[(name, argc)] = m;
                return m;
            }
        }
    }

    // cached constructor and [RequireComponent] types per component type
    internal sealed class Factory
    {
        static readonly Dictionary<Type, Factory> s_Cache = new Dictionary<Type, Factory>();
        internal Func<Component> create;
        internal readonly List<Type> required = new List<Type>();

        internal static Factory Get(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out var f)) return f;
                f = new Factory();
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                    f.create = System.Linq.Expressions.Expression.Lambda<Func<Component>>(System.Linq.Expressions.Expression.New(ctor)).Compile();
                else
                    f.create = () => (Component)Activator.CreateInstance(type, true);
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) if (req != null) f.required.Add(req);
                s_Cache[type] = f;
                return f;
            }
        }
    }

    internal static class Messages
    {
        // calls methodName on every MonoBehaviour of go; returns whether a receiver existed
        internal static bool Send(GameObject go, string methodName, object value, bool withValue)
        {
            bool found = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                MethodInfo m = mb.m_Info.Find(methodName, 1);
                object[] args = null;
                if (m != null)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    object v = value;
                    if (v != null && !pt.IsInstanceOfType(v))
                    {
                        try { v = Convert.ChangeType(v, pt); } catch { v = null; }
                    }
                    if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
                    args = new[] { v };
                }
                else m = mb.m_Info.Find(methodName, 0);
                if (m == null) continue;
                found = true;
                Lifecycle.Invoke(mb, m, args);
            }
            return found;
        }
    }

    internal static class Lifecycle
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Update = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Fixed = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Late = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();
        static bool s_Dirty;

        internal static void Register(GameObject go) => s_Objects.Add(go);

        // live GameObjects in creation order (safe against changes while iterating)
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                var go = s_Objects[i];
                if (!go.m_Destroyed) yield return go;
            }
        }
        internal static List<GameObject> Snapshot()
        {
            var l = new List<GameObject>(s_Objects.Count);
            foreach (var go in s_Objects) if (!go.m_Destroyed) l.Add(go);
            return l;
        }

        // ---- calling scripts ----
        internal static void Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m != null) Invoke(mb, m, null);
        }
        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            catch (Exception e) { Debug.LogException(e, mb); }
            return null;
        }
        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- components ----
        internal static Component CreateComponent(GameObject go, Type type, bool addRequired = true)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform)) return ToRectTransform(go);
            var f = Factory.Get(type);
            if (addRequired) foreach (var req in f.required)
                if (go.GetComponent(req) == null) go.AddComponent(req);
            Component c;
            try { c = f.create(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_IsAsset && c is MonoBehaviour mb)
            {
                s_All.Add(mb);
                if (mb.m_Info.Update != null) s_Update.Add(mb);
                if (mb.m_Info.FixedUpdate != null) s_Fixed.Add(mb);
                if (mb.m_Info.LateUpdate != null) s_Late.Add(mb);
            }
            return c;
        }

        // replaces the plain Transform by a RectTransform, keeping parent, children and local TRS
        static RectTransform ToRectTransform(GameObject go)
        {
            if (go.m_Transform is RectTransform r) return r;
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            old.m_Children.Clear();
            rt.m_EffActive = old.m_EffActive;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            rt.SetLocalPosition(old.m_LocalPosition);
            old.m_Destroyed = true;
            return rt;
        }

        // ---- activation ----
        // the whole subtree takes its new state first, so an Awake sees its children active, as in the engine
        internal static void RefreshActive(GameObject go)
        {
            var changed = new List<GameObject>();
            MarkActive(go, changed);
            foreach (var g in changed)
            {
                if (g.m_IsAsset) continue;
                bool now = g.m_ActiveInHierarchy;
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    c.RefreshState();
                    if (!now && c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        static void MarkActive(GameObject go, List<GameObject> changed)
        {
            var p = go.m_Transform.m_Parent;
            bool now = go.m_ActiveSelf && !go.m_Destroying && (p == null || p.m_GameObject.m_ActiveInHierarchy);
            if (now == go.m_ActiveInHierarchy) return;
            go.m_ActiveInHierarchy = now;
            changed.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) MarkActive(ch.m_GameObject, changed);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_StartQueued || mb.m_Started) return;
            mb.m_StartQueued = true;
            s_StartQueue.Add(mb);
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            for (int round = 0; round < 16 && s_StartQueue.Count > 0; round++)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EffActive) continue;
                    mb.m_Started = true;
                    if (mb.m_Info.Start == null) continue;
                    var r = Invoke(mb, mb.m_Info.Start, null);
                    if (r is IEnumerator e && !mb.m_Destroyed) mb.StartCoroutine(e);
                }
            }
        }
        internal static void RunUpdate() => RunList(s_Update, 0);
        internal static void RunFixedUpdate() => RunList(s_Fixed, 1);
        internal static void RunLateUpdate() => RunList(s_Late, 2);
        static void RunList(List<MonoBehaviour> list, int which)
        {
            int n = list.Count;
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.m_Destroyed || !mb.m_EffActive || !mb.m_Started) continue;
                Call(mb, which == 0 ? mb.m_Info.Update : which == 1 ? mb.m_Info.FixedUpdate : mb.m_Info.LateUpdate);
            }
        }

        // OnApplicationFocus / Pause / Quit to active behaviours
        internal static void Broadcast(Func<TypeInfo, MethodInfo> pick, object[] args)
        {
            foreach (var mb in s_All.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_EffActive) continue;
                var m = pick(mb.m_Info);
                if (m != null) Invoke(mb, m, args);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add((obj, t > 0 ? Time.time + t : float.NegativeInfinity));
        }
        internal static void RunPendingDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            var now = Time.time;
            var due = new List<Object>();
            for (int i = 0; i < s_PendingDestroy.Count; i++)
                if (s_PendingDestroy[i].due <= now) { due.Add(s_PendingDestroy[i].obj); s_PendingDestroy.RemoveAt(i); i--; }
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case null: return;
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            var all = GameObject.AllInHierarchy(go);
            foreach (var g in all) g.m_Destroying = true;
            RefreshActive(go);      // OnDisable for the whole hierarchy
            foreach (var g in all)
            {
                if (g.m_Destroyed) continue;
                foreach (var c in g.m_Components.ToArray()) Kill(c);
                g.m_Destroyed = true;
            }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            s_Dirty = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed || c.m_Dying) return;
            c.m_Dying = true;
            c.RefreshState();       // OnDisable
            Kill(c);
            c.m_GameObject.m_Components.Remove(c);
            s_Dirty = true;
        }

        static void Kill(Component c)
        {
            if (c.m_Destroyed) return;
            c.m_Dying = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken) Call(mb, mb.m_Info.OnDestroy);
            }
            Guard(c.OnEngineDestroyed);
            c.m_Destroyed = true;
        }

        // drops destroyed entries from the registries
        internal static void Compact()
        {
            if (!s_Dirty) return;
            s_Dirty = false;
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_All.RemoveAll(o => o.m_Destroyed);
            s_Update.RemoveAll(o => o.m_Destroyed);
            s_Fixed.RemoveAll(o => o.m_Destroyed);
            s_Late.RemoveAll(o => o.m_Destroyed);
        }

        // destroys every live object (roots first), optionally keeping one scene
        internal static void DestroyAllRoots(SceneManagement.SceneData keep)
        {
            foreach (var go in Snapshot())
                if (go.m_Transform.m_Parent == null && (keep == null || go.m_Scene != keep))
                    DestroyGameObject(go);
            Compact();
        }

        internal static void Reset()
        {
            foreach (var go in Snapshot()) if (go.m_Transform.m_Parent == null) DestroyGameObject(go);
            s_Objects.Clear(); s_All.Clear(); s_Update.Clear(); s_Fixed.Clear(); s_Late.Clear();
            s_StartQueue.Clear(); s_PendingDestroy.Clear();
            s_Dirty = false;
        }
    }

    // MonoBehaviour.Invoke / InvokeRepeating timers (scaled time; fire while the behaviour lives)
    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour mb; public string name; public float due, repeat; public bool dead; }
        static readonly List<Entry> s_List = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string name, float delay, float repeat)
        {
            if (mb.m_Info.Find(name, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_List.Add(new Entry { mb = mb, name = name, due = Time.time + Math.Max(0f, delay), repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour mb, string name)
        {
            foreach (var e in s_List) if (e.mb == (object)mb && (name == null || e.name == name)) e.dead = true;
        }
        internal static void Run()
        {
            float now = Time.time;
            int n = s_List.Count;
            for (int i = 0; i < n && i < s_List.Count; i++)
            {
                var e = s_List[i];
                if (e.dead || e.mb.m_Destroyed) { e.dead = true; continue; }
                if (e.due > now) continue;
                if (e.repeat > 0) e.due += e.repeat; else e.dead = true;
                Lifecycle.Call(e.mb, e.mb.m_Info.Find(e.name, 0));
            }
            s_List.RemoveAll(x => x.dead);
        }
        internal static void Reset() => s_List.Clear();
    }
}
