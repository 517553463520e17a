// Stand-in for UnityEngine's immediate drawing (Graphics, GL, GUI) (Unity engine): textures are copied and drawn
// into render textures (alpha-blended, nearest pixel); the GUI draws nothing but its buttons take clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        static Color[] Pixels(Texture t) => t is Texture2D t2 ? t2.Px : t is RenderTexture rt ? rt.Px : null;

        /// <summary>Copies source into dest, scaled to its size (nearest pixel).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Color[] src = Pixels(source), dst = dest ? dest.Px : null;
            if (src == null || dst == null || source.width == 0 || source.height == 0) return;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dst[y * dest.width + x] = src[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
        }

        /// <summary>Draws the texture over screenRect (in GL's pixel matrix) into RenderTexture.active, blended by its alpha.</summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var rt = RenderTexture.active;
            Color[] src = Pixels(texture);
            if (rt == null || src == null || texture.width == 0 || texture.height == 0) return;
            Color[] dst = rt.Px;
            var m = GL.Matrix(rt);
            // Target pixels whose centres fall in the rect; (u, v) run 0..1 from the rect's min corner.
            float x0 = (screenRect.xMin - m.x) / (m.y - m.x) * rt.width, x1 = (screenRect.xMax - m.x) / (m.y - m.x) * rt.width;
            float y0 = (screenRect.yMin - m.z) / (m.w - m.z) * rt.height, y1 = (screenRect.yMax - m.z) / (m.w - m.z) * rt.height;
            for (int y = 0; y < rt.height; y++)
                for (int x = 0; x < rt.width; x++)
                {
                    float u = (x + 0.5f - x0) / (x1 - x0), v = (y + 0.5f - y0) / (y1 - y0);
                    if (u < 0 || u >= 1 || v < 0 || v >= 1) continue;
                    // The texture's bottom row shows at the rect's bottom on screen, which is y1 under a top-down matrix.
                    if (m.w < m.z) v = 1 - v;
                    Color s = src[(int)(v * texture.height) * texture.width + (int)(u * texture.width)], d = dst[y * rt.width + x];
                    dst[y * rt.width + x] = new Color(s.r * s.a + d.r * (1 - s.a), s.g * s.a + d.g * (1 - s.a), s.b * s.a + d.b * (1 - s.a), s.a + d.a * (1 - s.a));
                }
        }
    }

    public static class GL
    {
        // left, right, bottom, top of the pixel matrix; null = the render target's own pixels, y up.
        static Vector4? s_Matrix;
        static readonly Stack<Vector4?> s_Stack = new Stack<Vector4?>();
        static GL() { EngineLoop.Resetting += () => { s_Matrix = null; s_Stack.Clear(); }; }

        internal static Vector4 Matrix(RenderTexture rt) => s_Matrix ?? new Vector4(0, rt.width, 0, rt.height);

        /// <summary>Fills RenderTexture.active with the colour.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) System.Array.Fill(RenderTexture.active.Px, backgroundColor);
        }
        public static void PushMatrix() => s_Stack.Push(s_Matrix);
        public static void PopMatrix() => s_Matrix = s_Stack.Count > 0 ? s_Stack.Pop() : null;
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) => s_Matrix = new Vector4(left, right, bottom, top);
    }

    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI (OnGUI, once a frame): labels draw nothing; a button is clicked by a left
    /// mouse press this frame inside its rect (GUI space: y runs down from the top of the screen).</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) =>
            Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
    }
}
