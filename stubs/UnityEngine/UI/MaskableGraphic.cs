// Stand-in for Unity's UnityEngine.UI.MaskableGraphic: a Graphic that a mask may clip (no clipping here).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
