// Stand-in for UnityEngine.UI.Selectable (Unity UI): interactable flag and automatic up/down navigation by position.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this))
                s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>The nearest active, interactable Selectable above this one (screen up is +y).</summary>
        public virtual Selectable FindSelectableOnUp()
        {
            return FindSelectable(1f);
        }

        /// <summary>The nearest active, interactable Selectable below this one.</summary>
        public virtual Selectable FindSelectableOnDown()
        {
            return FindSelectable(-1f);
        }

        /// <summary>
        /// Among the others lying in the direction (dot product with it positive), the one with the best
        /// dot / squared distance: close and well aligned wins.
        /// </summary>
        private Selectable FindSelectable(float directionY)
        {
            s_Selectables.RemoveAll(s => s == null);
            Vector3 pos = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable sel in s_Selectables)
            {
                if (sel == this || !sel.IsInteractable() || !sel.IsActive())
                    continue;
                Vector3 other = sel.transform.position;
                float dx = other.x - pos.x, dy = other.y - pos.y, dz = other.z - pos.z;
                float dot = dy * directionY;
                if (dot <= 0f)
                    continue;
                float score = dot / (dx * dx + dy * dy + dz * dz);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }
    }
}
