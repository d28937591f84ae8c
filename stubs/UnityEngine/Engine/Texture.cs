// Stand-in for Unity's UnityEngine.Texture, Texture2D, Sprite, Font and TextAsset: nothing is drawn; a texture keeps
// its size, a pixel array and the image bytes it was loaded from (LoadImage reads a PNG's or JPEG's size from its header).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get { return 0; } set { throw new NotSupportedException(); } }
        public virtual int height { get { return 0; } set { throw new NotSupportedException(); } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color[] m_Pixels;
        private byte[] m_Bytes;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
            format = textureFormat;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public override int width { get { return m_Width; } set { throw new NotSupportedException(); } }
        public override int height { get { return m_Height; } set { throw new NotSupportedException(); } }

        private Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
                return m_Pixels;
            }
        }

        /// <summary>The pixels, row by row from the bottom.</summary>
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            Color[] pixels = Pixels;
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    int sx = x + col, sy = y + row;
                    if (sx >= 0 && sx < m_Width && sy >= 0 && sy < m_Height) block[row * blockWidth + col] = pixels[sy * m_Width + sx];
                }
            }
            return block;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            // Out-of-range coordinates are always clamped to the edge here; Unity clamps or
            // repeats them according to the texture's wrapMode.
            return Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || x >= m_Width || y < 0 || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
            m_Bytes = null;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Pixels, m_Width * m_Height);
            m_Bytes = null;
        }

        public Color32[] GetPixels32()
        {
            Color[] pixels = Pixels;
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            Color[] pixels = Pixels;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
            m_Bytes = null;
        }

        /// <summary>
        /// Nothing is uploaded, so Apply does nothing; in Unity it copies the changed pixels to the
        /// GPU.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = null;
            m_Bytes = null;
            return true;
        }

        /// <summary>Copies a block of RenderTexture.active's pixels to (destX, destY); without an active render texture, nothing.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            // Without an active render texture this stub leaves the pixels as they are; Unity
            // reads from the screen in that case.
            if (active == null) return;
            Color[] from = active.pixels;
            Color[] to = Pixels;
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    int sx = sx0 + col, sy = sy0 + row, dx = destX + col, dy = destY + row;
                    if (sx < 0 || sy < 0 || sx >= active.width || sy >= active.height) continue;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    to[dy * m_Width + dx] = from[sy * active.width + sx];
                }
            }
            m_Bytes = null;
        }

        /// <summary>Takes a PNG or JPEG: reads its size from the header and keeps its bytes; false (and no change) otherwise.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            // The image is not decoded. Afterwards GetPixels gives a blank array of the new size,
            // where Unity would give the image's pixels.
            if (!ImageHeader.TryReadSize(data, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = null;
            m_Bytes = (byte[])data.Clone();
            return true;
        }

        /// <summary>The PNG bytes it was loaded from, or a PNG of its pixels.</summary>
        public byte[] EncodeToPNG()
        {
            // A texture loaded from a PNG and not changed since then returns those same bytes
            // rather than a new encoding. A texture loaded from a JPEG has no decoded pixels, so
            // its PNG comes out fully transparent.
            if (m_Bytes != null && ImageHeader.IsPng(m_Bytes)) return (byte[])m_Bytes.Clone();
            return ImageHeader.EncodePng(m_Width, m_Height, Pixels);
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
    }

    /// <summary>Reads image sizes from PNG and JPEG headers, and writes plain PNGs.</summary>
    internal static class ImageHeader
    {
        internal static bool IsPng(byte[] d)
        {
            return d != null && d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47;
        }

        internal static bool TryReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (IsPng(d))
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return width > 0 && height > 0;
            }
            if (d != null && d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        private static uint[] s_CrcTable;

        private static uint Crc(byte[] data, int offset, int count)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] chunk = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
            Array.Copy(data, 0, chunk, 4, data.Length);
            WriteUInt(output, (uint)data.Length);
            output.Write(chunk, 0, chunk.Length);
            WriteUInt(output, Crc(chunk, 0, chunk.Length));
        }

        private static void WriteUInt(Stream output, uint value)
        {
            output.WriteByte((byte)(value >> 24));
            output.WriteByte((byte)(value >> 16));
            output.WriteByte((byte)(value >> 8));
            output.WriteByte((byte)value);
        }

        /// <summary>An 8-bit RGBA PNG of the pixels (given row by row from the bottom, as Unity keeps them).</summary>
        internal static byte[] EncodePng(int width, int height, Color[] pixels)
        {
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            MemoryStream output = new MemoryStream();
            output.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(output, "IHDR", header.ToArray());
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int i = y * width + x;
                        Color32 c = pixels != null && i < pixels.Length ? (Color32)pixels[i] : new Color32(0, 0, 0, 0);
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }
    }
}
