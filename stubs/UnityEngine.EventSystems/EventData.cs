// Stand-in for UnityEngine.EventSystems BaseEventData / PointerEventData (Unity UI): data passed to the event handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Current pointer position in screen pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Camera of the canvas the press went to (null for a Screen Space - Overlay canvas). Settable for the host.</summary>
        public Camera pressEventCamera { get; set; }

        /// <summary>The object being dragged.</summary>
        public GameObject pointerDrag { get; set; }
    }
}
