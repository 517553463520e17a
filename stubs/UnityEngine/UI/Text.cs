// Stand-in for UnityEngine.UI.Text (Unity UI): text state, measured plainly (half the font size per character, one font size per line).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private bool m_ResizeTextForBestFit;
        [SerializeField] private int m_ResizeTextMinSize = 10;
        [SerializeField] private int m_ResizeTextMaxSize = 40;
        private TextGenerator m_Generator;

        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public bool resizeTextForBestFit { get => m_ResizeTextForBestFit; set => m_ResizeTextForBestFit = value; }
        public int resizeTextMinSize { get => m_ResizeTextMinSize; set => m_ResizeTextMinSize = value; }
        public int resizeTextMaxSize { get => m_ResizeTextMaxSize; set => m_ResizeTextMaxSize = value; }
        public TextGenerator cachedTextGenerator => m_Generator ??= new TextGenerator(this);

        public virtual float preferredWidth => Width(fontSize);
        public virtual float preferredHeight => Lines().Length * (float)fontSize;

        string[] Lines() => Regex.Replace(m_Text ?? "", "<[^>]*>", "").Split('\n');

        internal float Width(int size)
        {
            int longest = 0;
            foreach (string line in Lines()) longest = Mathf.Max(longest, line.Length);
            return longest * size * 0.5f;
        }

        /// <summary>With best fit on: the largest size in [min, max] whose plain measure fits the rect; else the font size.</summary>
        internal int BestFitSize()
        {
            if (!resizeTextForBestFit) return fontSize;
            RectTransform rt = rectTransform;
            if (rt == null) return resizeTextMaxSize;
            Rect r = rt.rect;
            int lines = Lines().Length;
            for (int s = resizeTextMaxSize; s > resizeTextMinSize; s--)
                if (Width(s) <= r.width && lines * s <= r.height) return s;
            return resizeTextMinSize;
        }
    }

    /// <summary>Stand-in for the text generator cached by a Text: reports the best-fit size.</summary>
    public class TextGenerator
    {
        readonly Text m_Text;
        internal TextGenerator(Text text) { m_Text = text; }
        public int fontSizeUsedForBestFit => m_Text.BestFitSize();
        public void Invalidate() { }
    }
}
