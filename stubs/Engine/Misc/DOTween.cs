// Stand-in for DOTween (DG.Tweening): position tweens on transforms, advanced once a frame on scaled time, with ease and OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InBounce, OutBounce, InOutBounce }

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

    public class Tweener : Tween
    {
        readonly Transform m_Target;
        readonly Func<Vector3> m_Get;
        readonly Action<Vector3> m_Set;
        readonly Vector3 m_End;
        readonly bool m_OnlyY, m_Snap;
        Vector3 m_Start;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool onlyY, bool snap)
        {
            m_Target = target; m_Get = get; m_Set = set; m_End = end; m_Duration = duration; m_OnlyY = onlyY; m_Snap = snap;
            DOTween.s_Tweens.Add(this);
        }

        internal override bool TargetAlive => m_Target != null;
        internal override void Begin() { m_Start = m_Get(); m_Started = true; }

        internal override void Apply(float t)
        {
            Vector3 v = Vector3.LerpUnclamped(m_Start, m_End, t);
            if (m_Snap) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            if (m_OnlyY) { Vector3 cur = m_Get(); cur.y = v.y; v = cur; }
            m_Set(v);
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
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration, false, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, false, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration, true, snapping);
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
        // eased progress (0..1, may overshoot for Back) at time of duration
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
                default: return -t * (t - 2f); // OutQuad (also Unset)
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
