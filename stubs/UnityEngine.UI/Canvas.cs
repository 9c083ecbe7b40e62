// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup (UI module, namespace UnityEngine): the UI root marker, group alpha and raycast blocking; nothing is drawn.
namespace UnityEngine
{
    /// <summary>Root of a UI tree (a RectTransform object); it holds nothing the game reads.</summary>
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
