// Stand-in for UnityEngine.Events (UnityEngine.CoreModule): UnityAction and UnityEvent, the callback lists behind Button.onClick, Toggle/Slider.onValueChanged.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners run in the order added; a listener added or removed during Invoke takes effect on the next Invoke.</summary>
    public abstract class UnityEventBase
    {
        protected readonly List<System.Delegate> m_Listeners = new List<System.Delegate>();

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        protected System.Delegate[] Snapshot()
        {
            return m_Listeners.ToArray();
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (System.Delegate d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [System.Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
