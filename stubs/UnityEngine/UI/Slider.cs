// Stand-in for Unity's UnityEngine.UI.Slider: value, kept between minValue and maxValue (0 and 1 unless set), fires
// onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value, true); }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(float input, bool sendCallback)
        {
            // Unity's Slider also rounds here when wholeNumbers is set and moves its fill and
            // handle; this stub only clamps.
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }
    }
}
