// Stand-in for TextMesh Pro's TMPro.TMP_InputField, as Unity's InputField (what the two share is in InputFieldBase).
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase<TMP_InputField.OnChangeEvent, TMP_InputField.SubmitEvent>
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        private TMP_Text m_TextComponent;

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        protected override void ShowText(string text)
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = text;
            }
        }
    }
}
