// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, PointerEventData, pointer handler interfaces);
// the host sends the pointer events. Written for this project; no rendering/audio/physics engine.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; }
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_All = new();
        internal override void Attach(GameObject go) { base.Attach(go); s_All.Add(this); }
        // The first enabled EventSystem on an active scene object.
        public static EventSystem current
        {
            get
            {
                s_All.RemoveAll(e => e.m_Destroyed);
                foreach (EventSystem e in s_All) if (e.m_Enabled && e.gameObject.activeInHierarchy) return e;
                return null;
            }
        }
        public bool IsPointerOverGameObject() => EngineHost.s_PointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => EngineHost.s_PointerOverUI;
    }
}
