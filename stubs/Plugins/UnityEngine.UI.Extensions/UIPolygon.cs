// Stand-in for the Unity UI Extensions' UnityEngine.UI.Extensions.UIPolygon: the polygon's vertex distances, kept (nothing is drawn).
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Draws Graphic's default rect, not the polygon that the UI Extensions class draws.
    /// </summary>
    public class UIPolygon : MaskableGraphic
    {
        /// <summary>Each vertex's distance from the centre, 0 to 1 (the scene sets how many).</summary>
        public float[] VerticesDistances = new float[3];
    }
}
