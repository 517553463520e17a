// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the camera component and GraphicsUtils.
namespace UnityEngine.PostProcessing
{
    /// <summary>Holds the camera's profile; nothing is rendered.</summary>
    [RequireComponent(typeof(Camera)), DisallowMultipleComponent]
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public static class GraphicsUtils
    {
        /// <summary>Destroys an object (at the end of the frame); null is ignored.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
