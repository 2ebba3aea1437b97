// Stand-in for the Unity engine's coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_IsDone;
        internal float m_Progress;
        public virtual bool isDone => m_IsDone;
        public virtual float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Async, Custom, Child }
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_YieldFrame;
        internal float m_Until;
        internal object m_Target;                 // AsyncOperation / CustomYieldInstruction / child Coroutine
        internal List<Coroutine> m_Waiters;       // coroutines waiting for this one
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Routine = routine, m_Owner = owner };
            owner.m_Coroutines.Add(co);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner?.m_Coroutines.Remove(co);
        }

        static void Finish(Coroutine co)
        {
            Stop(co);
            if (co.m_Waiters == null) return;
            var w = co.m_Waiters; co.m_Waiters = null;
            foreach (var p in w) if (!p.m_Done) Step(p);
        }

        // runs the routine to its next yield and records what it waits for
        static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, co.m_Owner); more = false; }
            if (co.m_Done) return;   // stopped from inside
            if (!more) { Finish(co); return; }
            object y = co.m_Routine.Current;
            co.m_YieldFrame = Time.frameCount;
            co.m_Target = null;
            switch (y)
            {
                case WaitForSeconds ws: co.m_Wait = Coroutine.Wait.Seconds; co.m_Until = Time.time + ws.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_Wait = Coroutine.Wait.EndOfFrame; break;
                case WaitForFixedUpdate _: co.m_Wait = Coroutine.Wait.Fixed; break;
                case AsyncOperation op: co.m_Wait = Coroutine.Wait.Async; co.m_Target = op; break;
                case CustomYieldInstruction cy: co.m_Wait = Coroutine.Wait.Custom; co.m_Target = cy; break;
                case Coroutine child:
                    if (child.m_Done) co.m_Wait = Coroutine.Wait.Frame;
                    else { co.m_Wait = Coroutine.Wait.Child; (child.m_Waiters ??= new List<Coroutine>()).Add(co); }
                    break;
                case IEnumerator nested:
                    var c = co.m_Owner.StartCoroutine(nested);
                    if (c == null || c.m_Done) co.m_Wait = Coroutine.Wait.Frame;
                    else { co.m_Wait = Coroutine.Wait.Child; (c.m_Waiters ??= new List<Coroutine>()).Add(co); }
                    break;
                default: co.m_Wait = Coroutine.Wait.Frame; break;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_YieldFrame >= Time.frameCount) return false;
            switch (co.m_Wait)
            {
                case Coroutine.Wait.Frame: return true;
                case Coroutine.Wait.Seconds: return Time.time >= co.m_Until;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.m_Target).isDone;
                case Coroutine.Wait.Custom:
                    try { return !((CustomYieldInstruction)co.m_Target).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); return true; }
                default: return false;
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            int n = s_Running.Count;
            for (int i = 0; i < n && i < s_Running.Count; i++)
            {
                var co = s_Running[i];
                // Only a stopped coroutine or a destroyed owner is skipped here, so an owner on an
                // inactive GameObject keeps resuming in this stub, unlike Unity, which ends such
                // coroutines on deactivation.
                if (!co.m_Done && !co.m_Owner.m_Destroyed && ready(co)) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
        }

        internal static void ResumeFrame() => Resume(Ready);
        internal static void ResumeFixed() => Resume(c => c.m_Wait == Coroutine.Wait.Fixed);
        internal static void ResumeEndOfFrame() => Resume(c => c.m_Wait == Coroutine.Wait.EndOfFrame);
        internal static void Reset() => s_Running.Clear();
    }
}
