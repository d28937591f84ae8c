// Stand-in for the Unity wiki's TextureScale (Bilinear): resizes a texture in place with bilinear filtering.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] source = tex.GetPixels();
        int width = tex.width;
        int height = tex.height;
        Color[] scaled = new Color[newWidth * newHeight];
        // The ratio maps corner to corner: a 4-pixel row scaled to 7 gives 3/6 = 0.5, so the last
        // output column samples source column 3. The wiki's version divides by newWidth instead.
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float sourceY = y * ratioY;
            int y0 = (int)sourceY;
            int y1 = y0 + 1 < height ? y0 + 1 : y0;
            float fy = sourceY - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sourceX = x * ratioX;
                int x0 = (int)sourceX;
                int x1 = x0 + 1 < width ? x0 + 1 : x0;
                float fx = sourceX - x0;
                Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
                Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
                scaled[y * newWidth + x] = Color.Lerp(bottom, top, fy);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(scaled);
        tex.Apply();
    }
}
