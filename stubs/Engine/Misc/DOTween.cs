// Stand-in for DOTween (DG.Tweening): position tweens on transforms, advanced once a frame on scaled time, with ease and OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist, and OutQuad and OutBounce get the numbers 2 and 3, which differ from
    /// DOTween's, so an ease stored as an int maps to a different curve.
    /// </summary>
    public enum Ease { Linear = 1, OutQuad, OutBounce }

    public abstract class Tween
    {
        internal float m_Duration, m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad; // DOTween's default
        internal TweenCallback m_OnComplete;
        internal bool m_Started, m_Killed;

        internal abstract bool TargetAlive { get; }
        internal abstract void Begin();
        internal abstract void Apply(float eased);
    }

    // moves a transform's local y
    public class Tweener : Tween
    {
        readonly Transform m_Target;
        readonly float m_End;
        readonly bool m_Snap;
        float m_Start;

        internal Tweener(Transform target, float end, float duration, bool snap)
        {
            m_Target = target; m_End = end; m_Duration = duration; m_Snap = snap;
            DOTween.s_Tweens.Add(this);
        }

        internal override bool TargetAlive => m_Target != null;
        internal override void Begin() { m_Start = m_Target.localPosition.y; m_Started = true; }

        internal override void Apply(float t)
        {
            Vector3 v = m_Target.localPosition;
            v.y = Mathf.LerpUnclamped(m_Start, m_End, t);
            if (m_Snap) v.y = Mathf.Round(v.y);
            m_Target.localPosition = v;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        // start values are taken at a tween's first update
        internal static void Update(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.m_Killed) continue;
                if (!t.TargetAlive) { t.m_Killed = true; continue; }
                try
                {
                    if (!t.m_Started) t.Begin();
                    t.m_Elapsed += dt;
                    bool done = t.m_Elapsed >= t.m_Duration;
                    t.Apply(done ? 1f : EaseManager.Evaluate(t.m_Ease, t.m_Elapsed, t.m_Duration));
                    if (done) { t.m_Killed = true; t.m_OnComplete?.Invoke(); }
                }
                catch (Exception e) { t.m_Killed = true; Debug.LogException(e); }
            }
            s_Tweens.RemoveAll(t => t.m_Killed);
        }

        internal static void Reset() { s_Tweens.Clear(); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, endValue, duration, snapping);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        // eased progress (0..1) at time of duration
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBounce: return OutBounce(t);
                default: return -t * (t - 2f); // OutQuad (also an unset 0)
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        // tweens, then the mesh rebuild of dirty UI graphics (once a frame)
        static partial void TweensUpdate()
        {
            DG.Tweening.DOTween.Update(Time.deltaTime);
            UI.Graphic.RebuildDirty();
        }

        static partial void TweensReset() { DG.Tweening.DOTween.Reset(); }
    }
}
