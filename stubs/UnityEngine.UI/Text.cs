// Stand-in for UnityEngine.UI.Text (Unity UI): holds its string; nothing is drawn (the host reads text to show the screen).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
