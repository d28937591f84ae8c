// Stand-in for Unity's UnityEngine.Canvas: there is no canvas rendering, so ForceUpdateCanvases has nothing to do.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}
