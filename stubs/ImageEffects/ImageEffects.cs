// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): settings holders, no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour { }

    public class BlurOptimized : PostEffectsBase
    {
        [Range(0, 2)] public int downsample = 1;
        [Range(0.0f, 10.0f)] public float blurSize = 3.0f;
        [Range(1, 4)] public int blurIterations = 2;
        public Shader blurShader;
    }

    public class DepthOfField : PostEffectsBase
    {
        public Transform focalTransform;
    }

    /// <summary>
    /// This class has no fields here, while the Standard Assets class exposes settings such as
    /// intensity and chromaticAberration.
    /// </summary>
    public class VignetteAndChromaticAberration : PostEffectsBase { }
}
