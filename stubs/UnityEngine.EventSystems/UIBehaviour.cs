// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>Enabled and its GameObject active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return this != null && enabled && gameObject.activeInHierarchy;
        }
    }
}
