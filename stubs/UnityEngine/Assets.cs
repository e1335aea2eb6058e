// Stand-in for the Unity engine: asset types (Texture, Texture2D, Sprite, Font, Mesh, AudioClip). Nothing is
// drawn or played here, so these are blank placeholders that hold the values they are given: a texture
// knows its size and keeps the pixels written to it, a sprite knows its texture, a clip its length.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_width;
        protected int m_height;

        public virtual int width => m_width;
        public virtual int height => m_height;
    }

    public sealed class Texture2D : Texture
    {
        private TextureFormat m_format;
        private Color[] m_pixels;   // made on the first write; a texture never written to reads as blank

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D: width and height must not be negative");
            }
            m_width = width;
            m_height = height;
            m_format = format;
        }

        /// <summary>
        /// The pixel at (x, y), coordinates wrapping around as with Unity's default wrap mode (Repeat).
        /// A format without alpha (RGB24) always reads alpha 1.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            Color c = new Color(0f, 0f, 0f, 0f);
            if (m_pixels != null && m_width > 0 && m_height > 0)
            {
                int px = ((x % m_width) + m_width) % m_width;
                int py = ((y % m_height) + m_height) % m_height;
                c = m_pixels[py * m_width + px];
            }
            if (m_format == TextureFormat.RGB24)
            {
                c.a = 1f;
            }
            return c;
        }

        /// <summary>Writes a block of pixels, row by row from the bottom left, as Unity does.</summary>
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0
                || x + blockWidth > m_width || y + blockHeight > m_height)
            {
                throw new ArgumentException("Texture2D.SetPixels: the block lies outside the texture");
            }
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than array");
            }
            if (m_pixels == null)
            {
                m_pixels = new Color[m_width * m_height];
            }
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, m_pixels, (y + row) * m_width + x, blockWidth);
            }
        }

        /// <summary>
        /// Would copy screen pixels into the texture. Nothing is rendered here, so the texture keeps
        /// what it holds (blank). The area must still lie on the screen.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>Would upload the pixels to the GPU; there is none.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Takes the size of PNG or JPEG data (the picture itself is not decoded) and returns true. Data
        /// in another form leaves the size as it was, and still returns true: the picture is a placeholder.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data != null && TryReadImageSize(data, out w, out h))
            {
                m_width = w;
                m_height = h;
                m_pixels = null;
            }
            return true;
        }

        /// <summary>
        /// The pixels as PNG data (8-bit RGBA, rows from the top as PNG stores them); a texture never
        /// written to encodes as blank.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = m_height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);   // filter: none
                for (int x = 0; x < m_width; x++)
                {
                    Color c = GetPixel(x, y);
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            var zipped = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, m_width); PutInt(ihdr, 4, m_height);
            ihdr[8] = 8; ihdr[9] = 6;   // 8 bits per channel, RGBA
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", zipped.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v) { return (byte)Math.Round((v < 0f ? 0f : (v > 1f ? 1f : v)) * 255f); }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void WriteChunk(System.IO.Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }

        private static bool TryReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to the first start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_texture;

        /// <summary>A sprite showing the given area of a texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                throw new ArgumentNullException(nameof(texture));
            }
            Sprite sprite = new Sprite();
            sprite.m_texture = texture;
            return sprite;
        }

        /// <summary>
        /// The texture the sprite lives in. A blank sprite (as loaded from a placeholder bundle) gets a
        /// blank 4x4 texture, since a Unity sprite always has one.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D(4, 4);
                    m_texture.name = name;
                }
                return m_texture;
            }
        }
    }

    public sealed class Font : Object
    {
#pragma warning disable CS0067 // never raised: no glyphs are drawn here, so no glyph texture is rebuilt
        /// <summary>Raised when a font's glyph texture is rebuilt. Never, here.</summary>
        public static event Action<Font> textureRebuilt;
#pragma warning restore CS0067
    }

    public sealed class Mesh : Object
    {
        /// <summary>Removes all vertices and triangles; a blank mesh has none anyway.</summary>
        public void Clear()
        {
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Length in seconds: 0 for a blank clip unless the stand-in that made it says otherwise.</summary>
        public float length { get; internal set; }
    }
}
