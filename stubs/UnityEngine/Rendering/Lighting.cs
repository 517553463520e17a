// Stand-in for UnityEngine's lighting settings and components (Unity engine): values are kept; nothing is lit.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }

    /// <summary>Ambient probe data (its coefficients are not used here).</summary>
    [System.Serializable]
    public struct SphericalHarmonicsL2 { }
}

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    /// <summary>
    /// Unity's Light also has type, color, shadows and more. This stub keeps only range and
    /// intensity, with Unity's defaults of 10 and 1.
    /// </summary>
    public class Light : Behaviour
    {
        public float range = 10f;
        public float intensity = 1f;
    }

    public sealed class LightProbeGroup : Behaviour { }

    public sealed class ReflectionProbe : Behaviour
    {
        public Rendering.ReflectionProbeMode mode;
        public Texture customBakedTexture;
    }

    /// <summary>A projector's settings (it projects nothing).</summary>
    public sealed class Projector : Behaviour
    {
        public int ignoreLayers;
        public bool orthographic;
        public float orthographicSize = 10f;
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor;
        public Texture2D lightmapDir;
    }

    public static class LightmapSettings
    {
        static LightmapData[] maps = new LightmapData[0];
        static LightmapSettings() { EngineLoop.Resetting += () => maps = new LightmapData[0]; }
        public static LightmapData[] lightmaps { get => maps; set => maps = value ?? new LightmapData[0]; }
    }

    /// <summary>The scene's render settings, kept as plain statics (reset with the engine).</summary>
    public static class RenderSettings
    {
        static RenderSettings() { EngineLoop.Resetting += Clear; }
        static void Clear()
        {
            ambientEquatorColor = ambientGroundColor = ambientSkyColor = ambientLight = fogColor = default(Color);
            ambientIntensity = reflectionIntensity = haloStrength = flareStrength = 1f;
            ambientMode = Rendering.AmbientMode.Skybox; ambientProbe = default(Rendering.SphericalHarmonicsL2);
            customReflection = null; defaultReflectionMode = Rendering.DefaultReflectionMode.Skybox; defaultReflectionResolution = 128;
            flareFadeSpeed = 3f; fog = false; fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f; fogMode = FogMode.ExponentialSquared;
            reflectionBounces = 1; skybox = null; sun = null;
        }
        public static Color ambientEquatorColor, ambientGroundColor, ambientSkyColor, ambientLight, fogColor;
        public static float ambientIntensity = 1f, reflectionIntensity = 1f, haloStrength = 1f, flareStrength = 1f, flareFadeSpeed = 3f;
        public static Rendering.AmbientMode ambientMode;
        public static Rendering.SphericalHarmonicsL2 ambientProbe;
        public static Cubemap customReflection;
        public static Rendering.DefaultReflectionMode defaultReflectionMode;
        public static int defaultReflectionResolution = 128, reflectionBounces = 1;
        public static bool fog;
        public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Material skybox;
        public static Light sun;
    }
}
