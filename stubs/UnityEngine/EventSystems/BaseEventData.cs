// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: the data handed to the selection handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
