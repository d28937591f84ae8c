// Stand-in for Unity's WebCamTexture and WebCamDevice: there is no camera device; a webcam texture gives blank frames
// at Unity's size before a first frame (16 x 16).
namespace UnityEngine
{
    public struct WebCamDevice
    {
    }

    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];

        public override int width => 16;
        public override int height => 16;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public Color[] GetPixels()
        {
            return new Color[width * height];
        }
    }
}
