// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (selection), PointerEventData, pointer handler interfaces, RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        GameObject m_Selected;

        // the first enabled event system, as in the engine
        public static EventSystem current
        {
            get => s_Systems.Count > 0 ? s_Systems[0] : null;
            set { if (value != null) { s_Systems.Remove(value); s_Systems.Insert(0, value); } }
        }

        public GameObject currentSelectedGameObject => m_Selected;
        /// <summary>
        /// This only stores the object. Unity's EventSystem also sends deselect and select events
        /// to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

        internal override void OnEngineEnabledChanged(bool activeAndEnabled)
        {
            base.OnEngineEnabledChanged(activeAndEnabled);
            s_Systems.Remove(this);
            if (activeAndEnabled) s_Systems.Add(this);
        }

        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            s_Systems.Remove(this);
        }

        internal static void ResetAll() { s_Systems.Clear(); }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
