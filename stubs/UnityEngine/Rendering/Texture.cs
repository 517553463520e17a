// Stand-in for UnityEngine's textures and sprites (Unity engine): sizes and real pixel arrays; only what the
// drawing calls of Graphics/GL put into a render texture is drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    /// <summary>Base of textures: a size (0x0 for a placeholder).</summary>
    public class Texture : Object
    {
        [SerializeField] int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    /// <summary>A texture with a real pixel array (row 0 at the bottom).</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { base.width = width; base.height = height; }
        internal Texture2D() { }

        internal Color[] Px => pixels != null && pixels.Length == width * height ? pixels : (pixels = new Color[Math.Max(0, width * height)]);

        public Color[] GetPixels() => (Color[])Px.Clone();
        public void SetPixels(Color[] colors) { if (colors.Length != Px.Length) throw new ArgumentException("Array size must match the texture size"); pixels = (Color[])colors.Clone(); }
        public Color32[] GetPixels32() => Array.ConvertAll(Px, c => (Color32)c);
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>Copies the rectangle of RenderTexture.active (what was drawn into it) to destX, destY; outside parts are skipped.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            Color[] src = rt.Px, dst = Px;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height && dx >= 0 && dy >= 0 && dx < width && dy < height)
                        dst[dy * width + dx] = src[sy * rt.width + sx];
                }
        }
        /// <summary>Raw RGBA bytes (no real PNG encoding).</summary>
        public byte[] EncodeToPNG()
        {
            var src = Px; var b = new byte[src.Length * 4];
            for (int i = 0; i < src.Length; i++) { Color32 c = src[i]; b[i * 4] = c.r; b[i * 4 + 1] = c.g; b[i * 4 + 2] = c.b; b[i * 4 + 3] = c.a; }
            return b;
        }
    }

    /// <summary>A render target: its size and pixels (row 0 at the bottom); RenderTexture.active is a plain static.</summary>
    public class RenderTexture : Texture
    {
        Color[] pixels;
        internal Color[] Px => pixels != null && pixels.Length == width * height ? pixels : (pixels = new Color[Math.Max(0, width * height)]);
        public int depth;
        public int antiAliasing = 1;
        public static RenderTexture active;

        static RenderTexture() { EngineLoop.Resetting += () => active = null; }

        public RenderTexture(int width, int height, int depth) { base.width = width; base.height = height; this.depth = depth; }
        internal RenderTexture() { }
    }

    public class Cubemap : Texture { }

    /// <summary>A sprite: a texture and the rectangle of it that it shows.</summary>
    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        /// <summary>Its texture (a blank one of the rect's size when none was given).</summary>
        public Texture2D texture => m_Texture ? m_Texture : (m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height, TextureFormat.RGBA32, false) { name = name });
        public Rect rect => m_Rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { m_Texture = texture, m_Rect = rect, name = texture ? texture.name : "" };
    }
}
