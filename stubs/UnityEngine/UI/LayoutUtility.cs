// Stand-in for UnityEngine.UI.LayoutUtility (Unity UI): preferred sizes from the Text on a rect.
namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            Text t = rect != null ? rect.GetComponent<Text>() : null;
            return t != null && t.isActiveAndEnabled ? t.preferredWidth : 0f;
        }
    }
}
