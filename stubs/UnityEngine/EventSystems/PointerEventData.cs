// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: a pointer event's position, movement, button,
// click count and raycast results, as the code or whoever makes the event sets them.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }
    }
}
