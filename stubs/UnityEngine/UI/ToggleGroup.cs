// Stand-in for Unity's UnityEngine.UI.ToggleGroup: at most one of its toggles is on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity throws an ArgumentException for a toggle not in the group; this stub does not
            // check.
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(toggle => toggle.isOn);
        }
    }
}
