// Stand-in for UnityEngine.UI.ScrollRect (content position <-> normalized position, dragged by HostInput) and UnityEngine.RectOffset.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    // The content is taken as anchored at the viewport's top-left: anchoredPosition.y = 0 shows its top,
    // y = content height - viewport height its bottom (verticalNormalizedPosition 1 and 0).
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool vertical { get; set; } = true;
        public bool horizontal { get; set; } = true;
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        RectTransform View => viewport != null ? viewport : transform as RectTransform ?? GetComponent<RectTransform>();
        float HiddenY => content.rect.height - View.rect.height;
        float HiddenX => content.rect.width - View.rect.width;

        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = HiddenY, y = content.anchoredPosition.y;
                if (hidden <= 0) return y < hidden ? 1 : 0; // content no taller than the view
                return 1f - y / hidden;
            }
            set
            {
                var p = content.anchoredPosition;
                p.y = (1f - value) * HiddenY;
                content.anchoredPosition = p;
            }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = HiddenX, x = content.anchoredPosition.x;
                if (hidden <= 0) return x < 0 ? 1 : 0;
                return -x / hidden;
            }
            set
            {
                var p = content.anchoredPosition;
                p.x = -value * HiddenX;
                content.anchoredPosition = p;
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        // pointer drag by dy canvas units (up = positive), clamped to the scrollable range
        internal void DragBy(float dy)
        {
            if (!vertical || content == null) return;
            var p = content.anchoredPosition;
            p.y = Mathf.Clamp(p.y + dy, 0f, Mathf.Max(0f, HiddenY));
            content.anchoredPosition = p;
        }

        // the last enabled scroll rect whose screen rect holds the point
        internal static ScrollRect At(Vector2 screenPoint, out float scale)
        {
            scale = 1f;
            var all = FindObjectsOfType<ScrollRect>();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                var s = all[i];
                if (!s.enabled || s.content == null) continue;
                var rt = s.transform as RectTransform ?? s.GetComponent<RectTransform>();
                if (rt == null) continue;
                if (Canvas.ScreenRect(rt, out scale).Contains(screenPoint)) return s;
            }
            return null;
        }
    }
}
