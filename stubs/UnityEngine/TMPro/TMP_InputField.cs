// Stand-in for TextMesh Pro's TMPro.TMP_InputField, as Unity's InputField: text set to another value fires
// onValueChanged and shows in the text component, the placeholder showing while the text is empty. Selecting it or a
// pointer click activates it, and deselecting it ends the edit, firing onEndEdit with the text.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        private bool m_AllowInput;
        private TMP_Text m_TextComponent;
        private Graphic m_Placeholder;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; UpdateLabel(); }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; UpdateLabel(); }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            UpdateLabel();
            if (IsInteractable())
            {
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            ActivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
