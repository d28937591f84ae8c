// Stand-in for Unity's UnityEngine.CanvasGroup: alpha, interactable and blocksRaycasts, kept for the code to read
// back; a group that is not interactable makes the Selectables under it not interactable, as in Unity.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
