// Stand-in for UnityEngine.Canvas / RenderMode and UnityEngine.UI.CanvasScaler (scale factor and screen rects of UI elements; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }

        // canvas units -> screen pixels (set by a CanvasScaler on the same object)
        public float scaleFactor
        {
            get { var s = GetComponent<UI.CanvasScaler>(); return s != null ? s.ComputeScale() : 1f; }
        }

        // Screen-pixel rect (origin bottom-left) of a UI element, from the anchors/pivot/size chain up to its
        // root canvas, which covers the screen. Rotation and scale are ignored. scale = pixels per canvas unit.
        internal static Rect ScreenRect(RectTransform rt, out float scale)
        {
            Rect r = CanvasRect(rt, out scale);
            return new Rect(r.x * scale, r.y * scale, r.width * scale, r.height * scale);
        }

        static Rect CanvasRect(RectTransform rt, out float scale)
        {
            var parent = rt.parent as RectTransform;
            var canvas = rt.GetComponent<Canvas>();
            if (canvas != null && parent == null)
            {
                scale = canvas.scaleFactor;
                return new Rect(0, 0, Screen.width / scale, Screen.height / scale);
            }
            scale = 1f;
            Rect p = parent != null ? CanvasRect(parent, out scale) : new Rect(0, 0, 0, 0);
            Vector2 aMin = p.position + Vector2.Scale(p.size, rt.anchorMin);
            Vector2 aMax = p.position + Vector2.Scale(p.size, rt.anchorMax);
            Vector2 size = aMax - aMin + rt.sizeDelta;
            Vector2 pivotPos = aMin + Vector2.Scale(aMax - aMin, rt.pivot) + rt.anchoredPosition;
            return new Rect(pivotPos - Vector2.Scale(size, rt.pivot), size);
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1 }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(720, 1280);
        public float matchWidthOrHeight { get; set; }

        internal float ComputeScale()
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
            // the engine's "match width or height" mode: log-space blend of the two ratios
            double w = Math.Log(Screen.width / referenceResolution.x, 2), h = Math.Log(Screen.height / referenceResolution.y, 2);
            return (float)Math.Pow(2, w + (h - w) * Mathf.Clamp01(matchWidthOrHeight));
        }
    }
}
