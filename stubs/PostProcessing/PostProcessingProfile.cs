// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the profile and its effect models, as data.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public VignetteModel vignette = new VignetteModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        public enum KernelSize { Small, Medium, Large, VeryLarge }

        /// <summary>
        /// This stub keeps only some of the stack's settings fields; in the stack, DepthOfField
        /// also has useCameraFov, and Vignette has a mode and a mask.
        /// </summary>
        [Serializable]
        public struct Settings
        {
            public float focusDistance, aperture, focalLength;
            public KernelSize kernelSize;
        }

        public Settings settings = new Settings { focusDistance = 10f, aperture = 5.6f, focalLength = 50f, kernelSize = KernelSize.Medium };
    }

    [Serializable]
    public class ChromaticAberrationModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings { public float intensity; }

        public Settings settings = new Settings { intensity = 0.1f };
    }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public Color color;
            public Vector2 center;
            public float intensity, smoothness, roundness, opacity;
            public bool rounded;
        }

        public Settings settings = new Settings { color = Color.black, center = new Vector2(0.5f, 0.5f), intensity = 0.45f,
            smoothness = 0.2f, roundness = 1f, opacity = 1f };
    }
}
