// Stand-in for UnityEngine.Events: UnityAction and UnityEvent / UnityEvent<T> (persistent calls, then runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // persistent call, as the prefab loader sets it: a component and a method taking no arguments
        // (a class, so that Instantiate copies it and remaps the target)
        sealed class PersistentCall { public Object target; public string methodName; }

        readonly List<PersistentCall> m_Persistent = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string methodName)
        {
            m_Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistent()
        {
            foreach (var call in m_Persistent.ToArray())
            {
                if (call.target == null) continue; // destroyed target
                MethodInfo m = null;
                for (Type t = call.target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { m.Invoke(call.target, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    /// <summary>
    /// Unlike Unity, there is no RemoveListener or RemoveAllListeners, so a runtime listener stays
    /// for as long as the event exists.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) m_Calls.Add(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var c in m_Calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var c in m_Calls.ToArray()) c(arg0);
        }
    }
}
