// Stand-in for UnityEngine's CanvasRenderer (Unity UI): hands out the graphic's material.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        /// <summary>Material 0 is the material of the Graphic on this GameObject (null if it has none).</summary>
        public Material GetMaterial(int index)
        {
            UI.Graphic g = index == 0 ? GetComponent<UI.Graphic>() : null;
            return g != null ? g.material : null;
        }
    }
}
