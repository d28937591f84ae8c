// Stand-in for Unity's RenderTexture and Graphics.Blit: a render texture is a block of pixels in memory; Blit copies a
// texture's pixels into it (scaled to its size); nothing is rendered.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }

    public enum RenderTextureReadWrite { Linear }

    public class RenderTexture : Texture
    {
        private readonly int pixelWidth;
        private readonly int pixelHeight;

        private RenderTexture(int width, int height)
        {
            pixelWidth = width;
            pixelHeight = height;
            pixels = new Color[width * height];
        }

        /// <summary>The render target that Texture2D.ReadPixels reads.</summary>
        public static RenderTexture active { get; set; }

        public override int width => pixelWidth;
        public override int height => pixelHeight;

        /// <summary>The pixels, row by row from the bottom (as Texture2D.GetPixels).</summary>
        internal Color[] pixels { get; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return new RenderTexture(width, height);
        }

        /// <summary>Nothing to give back: the memory goes with the object.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the destination, scaled to its size; to the screen (null) it does nothing.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Color[] from = source is Texture2D texture2D ? texture2D.GetPixels()
                : source is RenderTexture renderTexture ? renderTexture.pixels
                : source is WebCamTexture webCamTexture ? webCamTexture.GetPixels()
                : null;
            if (from == null || dest == null || source.width <= 0 || source.height <= 0)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                int sourceY = y * source.height / dest.height;
                for (int x = 0; x < dest.width; x++)
                {
                    dest.pixels[y * dest.width + x] = from[sourceY * source.width + x * source.width / dest.width];
                }
            }
        }
    }
}
