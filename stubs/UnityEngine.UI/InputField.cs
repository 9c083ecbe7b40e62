// Stand-in for UnityEngine.UI.InputField (Unity UI): holds the typed text (set by the host) and whether it is being edited.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        [SerializeField] private string m_Text = string.Empty;

        private bool m_IsFocused;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        /// <summary>True while the field is being edited.</summary>
        public bool isFocused
        {
            get { return m_IsFocused; }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
                m_IsFocused = true;
        }

        public void DeactivateInputField()
        {
            m_IsFocused = false;
        }

        /// <summary>A click starts editing.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        protected override void OnDisable()
        {
            m_IsFocused = false;
            base.OnDisable();
        }
    }
}
