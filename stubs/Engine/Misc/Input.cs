// Stand-in for UnityEngine.Input (mouse button 0, mouse position) and the host's pointer feed HostInput (touches, UI taps).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Input
    {
        internal static bool s_Down, s_Held, s_Up;
        internal static Vector3 s_Position;

        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static Vector3 mousePosition => s_Position;
    }

    // Stand-in-only API for the host and tests. Pointer calls are queued and applied at the next frame's start:
    // a press is "down" for exactly one frame, a release "up" for one frame (a press and a release queued for
    // the same frame are spread over two frames). Coordinates are screen pixels, origin bottom-left.
    public static class HostInput
    {
        enum Kind { Down, Move, Up }

        static readonly object s_Gate = new object();
        static readonly List<(Kind kind, float x, float y)> s_Pending = new List<(Kind, float, float)>();
        static GameObject s_MouseTarget;   // got OnMouseDown, gets OnMouseUp
        static ScrollRect s_Dragged;
        static float s_DragScale = 1f;

        public static void PointerDown(float x, float y) { lock (s_Gate) s_Pending.Add((Kind.Down, x, y)); }
        public static void PointerMove(float x, float y) { lock (s_Gate) s_Pending.Add((Kind.Move, x, y)); }
        public static void PointerUp() { lock (s_Gate) s_Pending.Add((Kind.Up, 0, 0)); }

        // Taps a UI object now: selects it, runs the pointer down/up/click/exit handlers (bubbling up to the first
        // object that has enabled ones, as the engine does). Returns whether a Button's onClick ran.
        public static bool Tap(GameObject ui)
        {
            if (ui == null || !ui.activeInHierarchy) return false;
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(ui);
            var data = new PointerEventData(es) { pointerPress = ui, pointerEnter = ui };
            var rt = ui.transform as RectTransform;
            if (rt != null) data.position = data.pressPosition = Canvas.ScreenRect(rt, out _).center;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = ui };
            int clicks = Button.s_Clicks;
            Execute<IPointerDownHandler>(ui, true, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(ui, true, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(ui, true, h => h.OnPointerClick(data));
            Execute<IPointerExitHandler>(ui, false, h => h.OnPointerExit(data));
            return Button.s_Clicks != clicks;
        }

        // firstOnly: stop at the nearest object (self, then parents) with handlers; else every object up the chain
        static void Execute<T>(GameObject go, bool firstOnly, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool any = false;
                foreach (var c in t.gameObject.GetComponents<Component>())
                {
                    if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                    any = true;
                    try { call(h); } catch (Exception e) { Debug.LogException(e); }
                }
                if (any && firstOnly) return;
            }
        }

        internal static void BeginFrame()
        {
            Input.s_Down = Input.s_Up = false;
            var events = new List<(Kind kind, float x, float y)>();
            lock (s_Gate)
            {
                bool edge = false;
                int n = 0;
                for (; n < s_Pending.Count; n++)
                {
                    if (s_Pending[n].kind != Kind.Move) { if (edge) break; edge = true; }
                    events.Add(s_Pending[n]);
                }
                s_Pending.RemoveRange(0, n);
            }
            Vector2 scrollBefore = s_Dragged != null ? s_Dragged.normalizedPosition : Vector2.zero;
            foreach (var e in events)
            {
                switch (e.kind)
                {
                    case Kind.Down:
                        if (Input.s_Held) { Move(e.x, e.y); break; }
                        Input.s_Position = new Vector3(e.x, e.y, 0);
                        Input.s_Down = Input.s_Held = true;
                        Press();
                        scrollBefore = s_Dragged != null ? s_Dragged.normalizedPosition : Vector2.zero;
                        break;
                    case Kind.Move:
                        Move(e.x, e.y);
                        break;
                    case Kind.Up:
                        if (!Input.s_Held) break;
                        Input.s_Held = false;
                        Input.s_Up = true;
                        Release();
                        break;
                }
            }
            if (s_Dragged != null && s_Dragged.normalizedPosition != scrollBefore)
                Safe(() => s_Dragged.onValueChanged.Invoke(s_Dragged.normalizedPosition));
            if (!Input.s_Held) s_Dragged = null;
        }

        static void Move(float x, float y)
        {
            float dy = y - Input.s_Position.y;
            Input.s_Position = new Vector3(x, y, 0);
            if (Input.s_Held && s_Dragged != null && s_Dragged.isActiveAndEnabled) s_Dragged.DragBy(dy / s_DragScale);
        }

        // a press outside any selectable deselects; colliders under it get OnMouseDown; a scroll rect under it is dragged
        static void Press()
        {
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(null);
            s_MouseTarget = null;
            Camera cam = Camera.main;
            if (cam != null)
            {
                Collider2D hit = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.s_Position));
                if (hit != null)
                {
                    s_MouseTarget = hit.gameObject;
                    Safe(() => s_MouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver));
                }
            }
            s_Dragged = ScrollRect.At(Input.s_Position, out s_DragScale);
        }

        static void Release()
        {
            GameObject target = s_MouseTarget;
            s_MouseTarget = null;
            if (target != null) Safe(() => target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver));
        }

        static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        internal static void Reset()
        {
            lock (s_Gate) s_Pending.Clear();
            Input.s_Down = Input.s_Held = Input.s_Up = false;
            Input.s_Position = Vector3.zero;
            s_MouseTarget = null;
            s_Dragged = null;
        }
    }

    internal static partial class EngineHooks
    {
        static partial void InputBeginFrame() { HostInput.BeginFrame(); }

        static partial void InputReset()
        {
            HostInput.Reset();
            EventSystem.ResetAll();
            Graphic.ResetAll();
        }
    }
}
