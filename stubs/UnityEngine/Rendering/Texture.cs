// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and the texture enums. A Texture2D holds
// its pixels (bottom row first, as Unity's); PNG is encoded and decoded for real; nothing is ever rendered, so
// ReadPixels reads the blank (opaque black) screen.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, ASTC_RGBA_4x4 = 54 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        // A placeholder texture (art that is not shipped): one white pixel.
        Texture2D() : this(1, 1) { m_Pixels[0] = new Color32(255, 255, 255, 255); }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            m_Width = Math.Max(0, w);
            m_Height = Math.Max(0, h);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                    result[row * blockWidth + col] = m_Pixels[(y + row) * m_Width + x + col];
            return result;
        }

        public Color32[] GetPixels32(int miplevel) { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        // The screen and render targets hold nothing drawn: the block read is opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int row = 0; row < (int)source.height; row++)
                for (int col = 0; col < (int)source.width; col++)
                    SetPixel(destX + col, destY + row, Color.black);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public byte[] EncodeToPNG() { return PngCodec.Encode(m_Width, m_Height, m_Pixels); }

        // No JPEG encoder here: the picture is written as PNG, which every image reader also takes.
        public byte[] EncodeToJPG() { return EncodeToPNG(); }

        // Takes a PNG; any other data leaves the texture as it was and returns false.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color32[] pixels;
            if (!PngCodec.TryDecode(data, out w, out h, out pixels)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool useMipMap { get; set; }

        public void Release() { }
    }

    public class Sprite : Object
    {
        // A placeholder sprite (art that is not shipped).
        Sprite()
        {
            pixelsPerUnit = 100f;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}
