// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): sprite/texture state.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetVerticesDirty(); } }

        /// <summary>Whether a click at this point hits the image; always, here.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set { m_Texture = value; SetVerticesDirty(); } }
    }
}
