// Stand-in for TextMesh Pro's TMPro.TMP_Text: keeps its text and font size; preferredWidth and preferredHeight are a
// plain estimate (UnityEngine.UI.TextSizeEstimate), the height wrapping at the RectTransform's width; textInfo lists
// the <link> tags of the text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = string.Empty;
        private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                m_textInfo = null;
            }
        }

        public float fontSize { get; set; } = 36f;

        public virtual float preferredWidth
        {
            get { return TextSizeEstimate.Width(m_text, fontSize); }
        }

        public virtual float preferredHeight
        {
            get { return TextSizeEstimate.Height(m_text, fontSize, TextSizeEstimate.WrapWidth(rectTransform)); }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                {
                    m_textInfo = new TMP_TextInfo(this, m_text);
                }
                return m_textInfo;
            }
        }
    }
}
