// Stand-in for the Unity engine: textures. Texture2D keeps real pixels (decode/encode through
// StbImageSharp / StbImageWriteSharp); RenderTexture contents are not rendered.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        BGRA32 = 14,
        DXT1 = 10,
        DXT5 = 12
    }

    /// <summary>Base of textures: size and sampling settings.</summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A texture whose pixels live in memory; row 0 is the bottom row, as in Unity.</summary>
    public class Texture2D : Texture
    {
        private Color32[] m_aPixels;
        private int m_nWidth;
        private int m_nHeight;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        private void Allocate(int w, int h)
        {
            m_nWidth = Math.Max(w, 0);
            m_nHeight = Math.Max(h, 0);
            m_aPixels = new Color32[m_nWidth * m_nHeight];
        }

        public override int width { get { return m_nWidth; } set { } }
        public override int height { get { return m_nHeight; } set { } }
        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (m_nWidth == 0 || m_nHeight == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_nWidth - 1);
            y = Mathf.Clamp(y, 0, m_nHeight - 1);
            return m_aPixels[y * m_nWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_nWidth || y >= m_nHeight) return;
            m_aPixels[y * m_nWidth + x] = color;
        }

        /// <summary>Resizes the texture; its pixels are undefined (cleared) afterwards, as in Unity.</summary>
        public bool Resize(int width, int height) { Allocate(width, height); return true; }

        /// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
        public void Apply() { }

        /// <summary>Packs textures into this one as an atlas (rows, padding pixels apart, at most maximumAtlasSize wide);
        /// gives each texture's rect in normalized atlas coordinates.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            int x = 0, y = 0, rowHeight = 0, width = 0;
            AtlasSlot[] pos = new AtlasSlot[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x > 0 && x + t.width > maximumAtlasSize)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                pos[i] = new AtlasSlot(x, y);
                x += t.width + padding;
                width = Math.Max(width, x - padding);
                rowHeight = Math.Max(rowHeight, t.height);
            }
            int height = y + rowHeight;
            Allocate(Mathf.NextPowerOfTwo(Math.Max(width, 1)), Mathf.NextPowerOfTwo(Math.Max(height, 1)));
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                for (int ty = 0; ty < t.height; ty++)
                {
                    for (int tx = 0; tx < t.width; tx++) SetPixel(pos[i].x + tx, pos[i].y + ty, t.m_aPixels[ty * t.width + tx]);
                }
                rects[i] = new Rect((float)pos[i].x / m_nWidth, (float)pos[i].y / m_nHeight, (float)t.width / m_nWidth, (float)t.height / m_nHeight);
            }
            return rects;
        }

        private struct AtlasSlot
        {
            public int x;
            public int y;

            public AtlasSlot(int x, int y) { this.x = x; this.y = y; }
        }

        /// <summary>Reads pixels of the active render target: nothing is rendered here, so the block stays as it was.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>Decodes PNG/JPG (and other stb formats) into this texture, resizing it; false when data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null) return false;
            Allocate(img.Width, img.Height);
            for (int y = 0; y < m_nHeight; y++)
            {
                int src = (m_nHeight - 1 - y) * m_nWidth * 4;
                for (int x = 0; x < m_nWidth; x++)
                {
                    int s = src + x * 4;
                    m_aPixels[y * m_nWidth + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            }
            return true;
        }

        private byte[] TopDownRgba()
        {
            byte[] data = new byte[m_nWidth * m_nHeight * 4];
            for (int y = 0; y < m_nHeight; y++)
            {
                int dst = (m_nHeight - 1 - y) * m_nWidth * 4;
                for (int x = 0; x < m_nWidth; x++)
                {
                    Color32 c = m_aPixels[y * m_nWidth + x];
                    int d = dst + x * 4;
                    data[d] = c.r;
                    data[d + 1] = c.g;
                    data[d + 2] = c.b;
                    data[d + 3] = c.a;
                }
            }
            return data;
        }

        /// <summary>The texture as a JPG file (quality 1..100).</summary>
        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDownRgba(), m_nWidth, m_nHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_aPixels = (Color32[])m_aPixels.Clone();
            return copy;
        }
    }

    /// <summary>A render target; nothing is rendered into it here.</summary>
    public class RenderTexture : Texture
    {
        internal RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The render target GPU reads go to (ReadPixels).</summary>
        public static RenderTexture active { get; set; }

        public bool Create() { return true; }
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height); }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>A region of a texture drawn by UI images.</summary>
    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }

        /// <summary>A sprite over rect of texture; pivot is normalized (0..1) in the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = Vector2.Scale(pivot, rect.size);
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
