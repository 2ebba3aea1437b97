// Stand-in for the Unity engine's GameObject (components, activation, tags, messages, lookups).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;      // cached: activeSelf along the parent chain
        internal bool m_IsAsset;                // prefab template: never runs
        internal bool m_Destroying;
        internal PrefabNode m_Prefab;           // asset root: the parsed file Instantiate builds from
        internal SceneManagement.SceneData m_Scene;
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
            {
                m_Scene = SceneManager.s_Building ?? SceneManager.s_Active;
                Lifecycle.Register(this);
            }
            m_ActiveInHierarchy = true;
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveInHierarchy;
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        /// <summary>
        /// Any string is accepted as a tag, and null becomes "Untagged", while Unity rejects a tag
        /// that is not defined in its tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => m_Tag == t;

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.RefreshActive(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_Destroyed) return null;
            var c = Lifecycle.CreateComponent(this, type);
            if (c == null) return null;
            if (!m_IsAsset) c.RefreshState();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive, false);
            return l.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (t.gameObject.m_ActiveInHierarchy || m_IsAsset) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // depth-first, self first; inactive objects are skipped unless asked
        static bool Collect<T>(GameObject go, List<T> into, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !go.m_ActiveInHierarchy) return false;
            foreach (var c in go.m_Components)
                if (c is T t && !c.m_Destroyed) { into.Add(t); if (firstOnly) return true; }
            foreach (var ch in go.m_Transform.m_Children)
                if (Collect(ch.gameObject, into, includeInactive, firstOnly) && firstOnly) return true;
            return false;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (m_Destroyed) return;
            bool found = Messages.Send(this, methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static List<GameObject> AllInHierarchy(GameObject root)
        {
            var l = new List<GameObject>();
            void Walk(GameObject g) { l.Add(g); foreach (var c in g.m_Transform.m_Children) Walk(c.gameObject); }
            Walk(root);
            return l;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = path.Substring(0, i), rest = path.Substring(i + 1);
                foreach (var go in Lifecycle.LiveObjects())
                    if (go.m_Transform.m_Parent == null && go.m_Name == first && go.m_ActiveInHierarchy)
                    {
                        var t = go.m_Transform.Find(rest);
                        if (t != null && t.gameObject.m_ActiveInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Lifecycle.LiveObjects())
                if (go.m_ActiveInHierarchy && go.m_Name == name) return go;
            return null;
        }
    }
}
