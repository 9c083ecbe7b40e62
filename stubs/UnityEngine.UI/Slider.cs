// Stand-in for UnityEngine.UI.Slider (Unity UI): a value kept within min..max, with a change event; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            // Clamps only; Unity also rounds to whole numbers when wholeNumbers is set.
            float clamped = input < m_MinValue ? m_MinValue : (input > m_MaxValue ? m_MaxValue : input);
            if (m_Value == clamped)
                return;
            m_Value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}
