// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system and the selected object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        /// <summary>The first enabled event system (as in Unity).</summary>
        public static EventSystem current
        {
            get
            {
                m_EventSystems.RemoveAll(e => e == null);
                return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == m_CurrentSelected)
                return;
            GameObject previous = m_CurrentSelected;
            m_CurrentSelected = selected;
            // The object losing selection stops editing (InputField deactivates on deselect in Unity).
            if (previous != null)
            {
                UnityEngine.UI.InputField field = previous.GetComponent<UnityEngine.UI.InputField>();
                if (field != null)
                    field.DeactivateInputField();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!m_EventSystems.Contains(this))
                m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
