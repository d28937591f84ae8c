// Stand-in for Unity's UnityEngine.UI.ScrollRect: keeps its content and normalized scroll positions (1 is the top,
// 0 the bottom, as in Unity), firing onValueChanged with both when one changes, or (in LateUpdate, as Unity) when its
// content has moved. Nothing scrolls by itself, so StopMovement only drops the velocity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        private Vector2 m_Velocity;
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector3 m_PrevPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null || m_Content.localPosition == m_PrevPosition)
            {
                return;
            }
            m_PrevPosition = m_Content.localPosition;
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_NormalizedPosition[axis] == value)
            {
                return;
            }
            m_NormalizedPosition[axis] = value;
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }
    }
}
