// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture (part of the engine stand-in, see README): Texture2D keeps real pixels.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14,
        RGBAHalf = 17
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        protected Texture()
        {
            filterMode = FilterMode.Bilinear;
        }

        public virtual int width { get { return 0; } set { throw new NotSupportedException(); } }
        public virtual int height { get { return 0; } set { throw new NotSupportedException(); } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_WhiteTexture;

        private int m_Width;
        private int m_Height;
        // Row-major, row 0 at the bottom, as Unity orders GetPixels32.
        private Color[] m_Pixels;

        // For the asset loader: a placeholder texture like one built with new Texture2D(1, 1).
        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and only the full-size level is kept, while Unity builds a mipmap
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(4, 4);
                    s_WhiteTexture.name = "UnityWhite";
                    Color[] white = new Color[16];
                    for (int i = 0; i < white.Length; i++)
                    {
                        white[i] = Color.white;
                    }
                    s_WhiteTexture.SetPixels(white);
                }
                return s_WhiteTexture;
            }
        }

        public override int width { get { return m_Width; } set { throw new NotSupportedException(); } }
        public override int height { get { return m_Height; } set { throw new NotSupportedException(); } }
        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return;
            }
            m_Pixels[y * m_Width + x] = Store(color);
        }

        // Out-of-range coordinates are clamped or repeated by wrapMode.
        public Color GetPixel(int x, int y)
        {
            return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        }

        /// <summary>
        /// A colors array whose length differs from width * height is copied only as far as both
        /// arrays reach, with no error, while Unity rejects an array that is too short.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = Store(colors[i]);
            }
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = m_Pixels[i];
            }
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = Store(colors[i]);
            }
        }

        // Uploads to the GPU in Unity; the pixels here are already the texture's content.
        public void Apply()
        {
        }

        /// <summary>
        /// Does nothing, so format and pixels stay as they were, while Unity converts the texture
        /// to a compressed format and changes format.
        /// </summary>
        public void Compress(bool highQuality)
        {
        }

        internal void Resize(int width, int height, TextureFormat textureFormat)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        private void Allocate(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        // Keeps what the texture format can hold: 8 bits per channel, no alpha for RGB24.
        private Color Store(Color c)
        {
            switch (format)
            {
                case TextureFormat.RGB24:
                    return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), 1f);
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                // Alpha8 keeps all four channels here, though the real format stores alpha only.
                case TextureFormat.Alpha8:
                    return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
                // RGBAHalf comes here and keeps full float precision, not the 16-bit half-float
                // channels of the real format.
                default:
                    return c;
            }
        }

        private static float Quantize(float v)
        {
            return (byte)Math.Round(Mathf.Clamp01(v) * 255f) / 255f;
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return v < 0 ? 0 : (v >= size ? size - 1 : v);
            }
            int m = v % size;
            return m < 0 ? m + size : m;
        }
    }

    public class RenderTexture : Texture
    {
        private int m_Width;
        private int m_Height;

        // The render target Unity would draw into; state only.
        public static RenderTexture active { get; set; }

        // For the asset loader: Unity's default render texture asset size.
        internal RenderTexture() : this(256, 256, 24)
        {
        }

        /// <summary>
        /// depth is not kept anywhere, while Unity stores it in the render texture's depth
        /// property.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public override int width { get { return m_Width; } set { m_Width = value; } }
        public override int height { get { return m_Height; } set { m_Height = value; } }
    }
}
