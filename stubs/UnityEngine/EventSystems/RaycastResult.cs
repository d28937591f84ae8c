// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult: the object a pointer event hit and where.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public Vector2 screenPosition;
    }
}
