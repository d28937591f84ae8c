// Stand-in for Unity's UnityEngine.UI.Toggle: isOn set to another value fires onValueChanged; in a ToggleGroup,
// turning one on turns the others off, and a group that does not allow switching off keeps one on (it then fires
// onValueChanged(true), as in Unity). A pointer click flips it when active and interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        // As Unity: an enabled toggle is in its group's list, and joining a group while on turns the others off.
        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
