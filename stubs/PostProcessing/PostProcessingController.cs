// Stand-in for the Post-processing utilities' PostProcessingController (UnityEngine.PostProcessing.Utilities): effect settings set from script.
namespace UnityEngine.PostProcessing.Utilities
{
    /// <summary>Holds the settings scripts and timelines write (FocusPuller, PPS control track); nothing is rendered.</summary>
    public class PostProcessingController : MonoBehaviour
    {
        public DepthOfFieldModel.Settings depthOfField = new DepthOfFieldModel().settings;
        public ChromaticAberrationModel.Settings chromaticAberration = new ChromaticAberrationModel().settings;
        public VignetteModel.Settings vignette = new VignetteModel().settings;
    }
}
