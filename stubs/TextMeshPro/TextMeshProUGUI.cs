// Stand-in for TextMesh Pro (TMPro): UI text that holds its text, size and colour and measures itself plainly.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base text component. Measure: longest line x fontSize/2 wide, lines x fontSize tall (rich-text tags left out).</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tags = new Regex("<[^>]*>");
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set { m_text = value ?? ""; SetVerticesDirty(); }
        }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines()) longest = Mathf.Max(longest, line.Length);
                return longest * m_fontSize * 0.5f;
            }
        }

        public float preferredHeight => Lines().Length * m_fontSize;

        string[] Lines() => Tags.Replace(m_text ?? "", "").Split('\n');
    }

    public class TextMeshProUGUI : TMP_Text { }
}
