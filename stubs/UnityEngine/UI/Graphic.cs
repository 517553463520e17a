// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour and material state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material; set { m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest Canvas up the hierarchy.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>Meshes are not built here, so there is nothing to mark.</summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
