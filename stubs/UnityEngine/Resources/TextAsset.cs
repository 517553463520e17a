// Stand-in for UnityEngine's TextAsset (Unity engine): a text or binary file loaded from Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string m_Text;
        byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        public string text => m_Text ?? (m_Text = DecodeText(m_Bytes));
        public byte[] bytes => m_Bytes ?? (m_Bytes = Encoding.UTF8.GetBytes(m_Text));
        public long dataSize => bytes.Length;
        public override string ToString() => text;

        static string DecodeText(byte[] b)
        {
            int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, start, b.Length - start);
        }
    }
}
