// Stand-in for UnityEngine.UI.Graphic / MaskableGraphic (Unity UI): colour and raycast flag of a drawn element; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        /// <summary>The texture the element shows (none for plain graphics).</summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
