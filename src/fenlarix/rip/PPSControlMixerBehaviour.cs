/*
 * A Timeline mixer that, on each frame, blends the depth-of-field, chromatic-aberration and
 * vignette values from each input clip's profile by the clip's weight. It then writes the results
 * to the bound PostProcessingController.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.PostProcessing.Utilities;
using UnityEngine.Playables;

namespace fenlarix.rip {
    public class PPSControlMixerBehaviour : PlayableBehaviour
    {
        // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // playerData is the track's bound object; the as-cast gives null if that object is not
            // a PostProcessingController.
            PostProcessingController postController = playerData as PostProcessingController;

            // The accumulators start from a zeroed struct; only kernelSize is fixed, and it is
            // never blended.
            DepthOfFieldModel.Settings setting = new DepthOfFieldModel.Settings {
                kernelSize = DepthOfFieldModel.KernelSize.VeryLarge
            };
            ChromaticAberrationModel.Settings chromaSetting = new ChromaticAberrationModel.Settings();
            // rounded is forced off and is not taken from any profile.
            VignetteModel.Settings vignetteSetting = new VignetteModel.Settings {
                rounded = false
            };

            // With no controller bound, the frame does nothing; the settings built above are
            // simply thrown away.
            if (!postController) {
                return;
            }

            // loop through all behaviors and blend their weights
            int inputCount = playable.GetInputCount();
            for (int idx = 0; idx < inputCount; idx++)
            {
                float inputWeight = playable.GetInputWeight(idx);
                // The explicit cast requires every input to be a
                // ScriptPlayable<PPSControlBehaviour>; any other playable type throws
                // InvalidCastException.
                ScriptPlayable<PPSControlBehaviour> inputPlayable = (ScriptPlayable<PPSControlBehaviour>)playable.GetInput(idx);
                PPSControlBehaviour input = inputPlayable.GetBehaviour();

                // A clip without a profile adds nothing, so its weight is lost and the blended
                // values drift toward zero instead of being renormalised.
                if (!input.profile) {
                    continue;
                }

                // Each value is a weighted sum. For example, weights 0.25 and 0.75 with
                // focusDistance 2 and 10 give 0.5 + 7.5 = 8.
                setting.focusDistance += input.profile.depthOfField.settings.focusDistance * inputWeight;
                setting.focalLength += input.profile.depthOfField.settings.focalLength * inputWeight;
                setting.aperture += input.profile.depthOfField.settings.aperture * inputWeight;

                chromaSetting.intensity += input.profile.chromaticAberration.settings.intensity * inputWeight;

                vignetteSetting.intensity += input.profile.vignette.settings.intensity * inputWeight;
                vignetteSetting.opacity += input.profile.vignette.settings.opacity * inputWeight;
                vignetteSetting.roundness += input.profile.vignette.settings.roundness * inputWeight;
                vignetteSetting.smoothness += input.profile.vignette.settings.smoothness * inputWeight;
                // center (a Vector2) and color (a Color) are blended component-wise in the same
                // way.
                vignetteSetting.center += input.profile.vignette.settings.center * inputWeight;
                vignetteSetting.color += input.profile.vignette.settings.color * inputWeight;
            }

            // The results are written every frame, even when all weights are zero; in that case
            // every blended value is zero.
            postController.depthOfField = setting;
            postController.chromaticAberration = chromaSetting;
            postController.vignette = vignetteSetting;
        }
    }
}
