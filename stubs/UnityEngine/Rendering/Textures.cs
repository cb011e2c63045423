// Stand-in for the Unity engine's textures (Texture, Texture2D, Texture3D, Cubemap, RenderTexture and their enums): sizes and settings are kept, Texture2D and Cubemap keep real pixel arrays (with mip levels), nothing is rendered into a render texture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum CubemapFace
    {
        PositiveX = 0,
        NegativeX = 1,
        PositiveY = 2,
        NegativeY = 3,
        PositiveZ = 4,
        NegativeZ = 5
    }

    /// <summary>Base of all textures: a size and sampling settings.</summary>
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>Mip level sizes and fresh pixel arrays for a square or rectangular image.</summary>
        internal static Color[][] CreateMips(int width, int height, bool mipChain)
        {
            int count = mipChain ? (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2)) + 1 : 1;
            Color[][] mips = new Color[count][];
            for (int i = 0; i < count; i++)
            {
                mips[i] = new Color[Math.Max(1, width >> i) * Math.Max(1, height >> i)];
            }
            return mips;
        }

        /// <summary>Rebuilds each mip level from the one above it by averaging 2x2 blocks.</summary>
        internal static void BuildMips(Color[][] mips, int width, int height)
        {
            for (int level = 1; level < mips.Length; level++)
            {
                int srcW = Math.Max(1, width >> (level - 1));
                int srcH = Math.Max(1, height >> (level - 1));
                int dstW = Math.Max(1, width >> level);
                int dstH = Math.Max(1, height >> level);
                Color[] src = mips[level - 1];
                Color[] dst = mips[level];
                for (int y = 0; y < dstH; y++)
                {
                    for (int x = 0; x < dstW; x++)
                    {
                        int x0 = Math.Min(x * 2, srcW - 1), x1 = Math.Min(x * 2 + 1, srcW - 1);
                        int y0 = Math.Min(y * 2, srcH - 1), y1 = Math.Min(y * 2 + 1, srcH - 1);
                        dst[y * dstW + x] = (src[y0 * srcW + x0] + src[y0 * srcW + x1] + src[y1 * srcW + x0] + src[y1 * srcW + x1]) * 0.25f;
                    }
                }
            }
        }
    }

    /// <summary>A 2D texture whose pixels are kept in arrays, one per mip level.</summary>
    public sealed class Texture2D : Texture
    {
        private Color[][] m_Mips;
        private byte[] m_EncodedImage;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Mips = CreateMips(width, height, mipChain);
        }

        public int mipmapCount { get { return m_Mips.Length; } }

        /// <summary>All pixels of a mip level, row by row from the bottom.</summary>
        public Color[] GetPixels(int miplevel = 0)
        {
            return (Color[])m_Mips[miplevel].Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            int levelWidth = Math.Max(1, m_Width >> miplevel);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(m_Mips[miplevel], (y + row) * levelWidth + x, result, row * blockWidth, blockWidth);
            }
            return result;
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            Array.Copy(colors, m_Mips[miplevel], m_Mips[miplevel].Length);
            m_EncodedImage = null;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            int levelWidth = Math.Max(1, m_Width >> miplevel);
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, m_Mips[miplevel], (y + row) * levelWidth + x, blockWidth);
            }
            m_EncodedImage = null;
        }

        public void SetPixel(int x, int y, Color color)
        {
            m_Mips[0][y * m_Width + x] = color;
            m_EncodedImage = null;
        }

        /// <summary>Uploads nothing; rebuilds the lower mip levels from the top one when asked.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (updateMipmaps)
            {
                BuildMips(m_Mips, m_Width, m_Height);
            }
        }

        /// <summary>Nothing is ever rendered, so there is nothing to read back; the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }

        /// <summary>
        /// Keeps the image bytes and takes a PNG's size from its header (the pixels are not decoded).
        /// False when the data is empty.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                m_Width = ReadBigEndian(data, 16);
                m_Height = ReadBigEndian(data, 20);
                m_Mips = CreateMips(m_Width, m_Height, m_Mips.Length > 1);
            }
            m_EncodedImage = (byte[])data.Clone();
            return true;
        }

        /// <summary>The loaded image's bytes, or the pixels encoded as an 8-bit RGBA PNG.</summary>
        public byte[] EncodeToPNG()
        {
            if (m_EncodedImage != null)
            {
                return (byte[])m_EncodedImage.Clone();
            }
            byte[] raw = new byte[(m_Width * 4 + 1) * m_Height];
            int offset = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw[offset++] = 0;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Mips[0][y * m_Width + x];
                    raw[offset++] = c.r;
                    raw[offset++] = c.g;
                    raw[offset++] = c.b;
                    raw[offset++] = c.a;
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, m_Width);
            WriteBigEndian(header, 4, m_Height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            WriteBigEndian(chunk, 8 + data.Length, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteBigEndian(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }
    }

    /// <summary>A 3D texture (colour lookup tables); only its size is read.</summary>
    public sealed class Texture3D : Texture
    {
    }

    /// <summary>A cube texture with six faces of pixels.</summary>
    public sealed class Cubemap : Texture
    {
        private readonly Color[][][] m_Faces = new Color[6][][];

        public Cubemap(int size, TextureFormat format, bool mipChain)
        {
            m_Width = size;
            m_Height = size;
            for (int i = 0; i < m_Faces.Length; i++)
            {
                m_Faces[i] = CreateMips(size, size, mipChain);
            }
        }

        public Color[] GetPixels(CubemapFace face, int miplevel = 0)
        {
            return (Color[])m_Faces[(int)face][miplevel].Clone();
        }

        public void SetPixels(Color[] colors, CubemapFace face, int miplevel = 0)
        {
            Array.Copy(colors, m_Faces[(int)face][miplevel], m_Faces[(int)face][miplevel].Length);
        }

        /// <summary>Uploads nothing; rebuilds the lower mip levels of each face when asked.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (updateMipmaps)
            {
                for (int i = 0; i < m_Faces.Length; i++)
                {
                    BuildMips(m_Faces[i], m_Width, m_Height);
                }
            }
        }
    }

    /// <summary>A render target: keeps its size and settings; nothing is ever drawn into it.</summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        private readonly int m_Depth;
        private readonly RenderTextureFormat m_Format;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        /// <summary>The render target that reads and draws go to (null = the screen).</summary>
        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; } = 1;

        /// <summary>A released temporary texture of the same size and format, or a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            for (int i = 0; i < s_FreeTemporaries.Count; i++)
            {
                RenderTexture free = s_FreeTemporaries[i];
                if (free != null && free.m_Width == width && free.m_Height == height && free.m_Depth == depthBuffer && free.m_Format == format)
                {
                    s_FreeTemporaries.RemoveAt(i);
                    return free;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_FreeTemporaries.Contains(temp))
            {
                s_FreeTemporaries.Add(temp);
            }
        }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        public void DiscardContents()
        {
        }

        /// <summary>Sets this texture as a global shader texture.</summary>
        public void SetGlobalShaderProperty(string propertyName)
        {
            Shader.SetGlobalTexture(propertyName, this);
        }
    }
}
