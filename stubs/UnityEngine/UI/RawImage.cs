// Stand-in for Unity's UnityEngine.UI.RawImage: a Graphic that shows a texture, kept here for the code to read back.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
