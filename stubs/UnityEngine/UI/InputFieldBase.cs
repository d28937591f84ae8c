// Stand-in helper (not Unity API): what Unity's InputField and TextMesh Pro's TMP_InputField do alike here. Text set
// to another value fires onValueChanged and shows in the text component, the placeholder showing while the text is
// empty. Selecting it or a pointer click activates it, and deselecting or disabling it ends the edit, firing onEndEdit
// with the text. There is no keyboard: the text is set by code.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class InputFieldBase<TChangeEvent, TSubmitEvent> : Selectable, IPointerClickHandler
        where TChangeEvent : UnityEvent<string>, new()
        where TSubmitEvent : UnityEvent<string>, new()
    {
        private string m_Text = string.Empty;
        private bool m_AllowInput;
        protected Graphic m_Placeholder;
        private TChangeEvent m_OnValueChanged = new TChangeEvent();
        private TSubmitEvent m_OnEndEdit = new TSubmitEvent();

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

        public virtual Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; UpdateLabel(); }
        }

        public TChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public TSubmitEvent onEndEdit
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

        /// <summary>Shows the text in the field's text component.</summary>
        protected abstract void ShowText(string text);

        protected void UpdateLabel()
        {
            ShowText(m_Text);
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }
    }
}
