// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: `current` is the first enabled EventSystem (as in Unity,
// null until one is enabled), and it keeps the selected object, sending OnDeselect to the one left and OnSelect to
// the one chosen. There is no input module nor raycasting: pointer events reach the UI only when called directly.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
            set
            {
                int index = enabledSystems.IndexOf(value);
                if (index > 0)
                {
                    enabledSystems.RemoveAt(index);
                    enabledSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        internal bool alreadySelecting
        {
            get { return selecting; }
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selectedObject + "while already selecting an object.");
                return;
            }
            selecting = true;
            try
            {
                if (selectedObject == selected)
                {
                    return;
                }
                BaseEventData eventData = new BaseEventData(this);
                GameObject previous = selected;
                selected = selectedObject;
                foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(previous))
                {
                    handler.OnDeselect(eventData);
                }
                foreach (ISelectHandler handler in Handlers<ISelectHandler>(selectedObject))
                {
                    handler.OnSelect(eventData);
                }
            }
            finally
            {
                selecting = false;
            }
        }

        // As Unity's ExecuteEvents: the target's components that implement the handler and are active and enabled.
        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }
    }
}
