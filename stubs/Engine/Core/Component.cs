// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_EffActive;      // last notified state: activeInHierarchy && enabled
        internal bool m_Dying;          // being destroyed: callbacks still see a live object

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.m_Name : m_Name;
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else m_Name = v ?? ""; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);

        // Engine notifications (overridden by physics / UI stand-ins).
        // Called when gameObject.activeInHierarchy && (not a Behaviour || enabled) flips.
        internal virtual void OnEngineEnabledChanged(bool activeAndEnabled) { }
        // Called once when the component (or its object) is destroyed.
        internal virtual void OnEngineDestroyed() { }

        internal bool ComputeEffective() =>
            !m_Destroyed && !m_Dying && m_GameObject != null && !m_GameObject.m_IsAsset && m_GameObject.m_ActiveInHierarchy
            && (!(this is Behaviour b) || b.m_Enabled);

        // Re-evaluates the effective state; runs Awake / OnEnable / OnDisable as needed.
        internal void RefreshState()
        {
            if (m_GameObject == null || m_GameObject.m_IsAsset) return;
            var mb = this as MonoBehaviour;
            if (mb != null && !mb.m_Awoken && !m_Destroyed && !m_Dying && m_GameObject.m_ActiveInHierarchy)
            {
                mb.m_Awoken = true;
                Lifecycle.Call(mb, mb.m_Info.Awake);
            }
            bool eff = ComputeEffective();
            if (eff == m_EffActive) return;
            m_EffActive = eff;
            if (eff)
            {
                Lifecycle.Guard(() => OnEngineEnabledChanged(true));
                if (mb != null)
                {
                    if (!mb.m_Started) Lifecycle.QueueStart(mb);
                    Lifecycle.Call(mb, mb.m_Info.OnEnable);
                }
            }
            else
            {
                // This branch stops none of the behaviour's coroutines, whereas Unity stops them
                // all when the GameObject is deactivated (disabling only the component stops none
                // in both).
                if (mb != null) Lifecycle.Call(mb, mb.m_Info.OnDisable);
                Lifecycle.Guard(() => OnEngineEnabledChanged(false));
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; RefreshState(); }
        }
        public bool isActiveAndEnabled => m_EffActive;
    }

    public class MonoBehaviour : Behaviour
    {
        internal TypeInfo m_Info;
        internal bool m_Awoken, m_Started, m_StartQueued;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public MonoBehaviour() { m_Info = TypeInfo.Get(GetType()); }


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (m_Destroyed || m_GameObject == null || !m_GameObject.m_ActiveInHierarchy || m_GameObject.m_IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopAllCoroutines()
        {
            foreach (var c in m_Coroutines.ToArray()) Coroutines.Stop(c);
        }

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
    }
}
