// Stand-in for UnityEngine's Canvas (Unity UI): settings state only, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>The whole screen: every canvas here covers it.</summary>
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        /// <summary>Layout is not computed here, so there is nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
