// Stand-in for Unity's UnityEngine.UI.InputField (what it shares with TMP_InputField is in InputFieldBase). On a
// blank object (one standing in for a prefab's) the text component and the placeholder are Texts on children, as in
// Unity's default InputField.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : InputFieldBase<InputField.OnChangeEvent, InputField.SubmitEvent>
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public override Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null && gameObject != null && gameObject.m_Blank)
                {
                    GameObject child = new GameObject("Placeholder", true);
                    child.transform.SetParent(transform, false);
                    m_Placeholder = child.AddComponent<Text>();
                    UpdateLabel();
                }
                return m_Placeholder;
            }
            set { base.placeholder = value; }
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
