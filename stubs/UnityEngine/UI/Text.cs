// Stand-in for Unity's UnityEngine.UI.Text: keeps its text and font size; preferredWidth and preferredHeight are
// a plain estimate from them (TextSizeEstimate), the height wrapping at the RectTransform's width.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;

        public virtual float preferredWidth
        {
            get { return TextSizeEstimate.Width(m_Text, fontSize); }
        }

        public virtual float preferredHeight
        {
            get { return TextSizeEstimate.Height(m_Text, fontSize, TextSizeEstimate.WrapWidth(rectTransform)); }
        }
    }
}
