/*
 * The camera-track mixer. Each frame it decides whether any clip is active and then acts on the
 * bound Camera in one of two ways. In play mode, with a director and setup tools found, it makes
 * that camera the CameraDirector's active camera. Otherwise it switches the camera's GameObject on
 * or off when activity changes. The director comes from the graph's resolver, the tools come from
 * the director's GameObject, and both are cached.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
    [Serializable]
    public sealed class RipCamMixerBehaviour : PlayableBehaviour
    {
        private struct Cache {
            public TalvozaTimeLineSetupTools cameraTools;
            public PlayableDirector playDirector;
        }

        /// <summary>
        /// Starts false, so the GameObject is only toggled when activity actually changes.
        /// </summary>
        private bool wasActiveLastFrame = false;
        private Cache cache;

        private TalvozaTimeLineSetupTools cameraTools {
            get {
                // The lookup repeats on every access until it succeeds; it returns null while no
                // director is cached.
                if (!cache.cameraTools) { cache.cameraTools = cache.playDirector?.gameObject.GetComponent<TalvozaTimeLineSetupTools> (); }
                return cache.cameraTools;
            }
        }

        private PlayableDirector director (Playable playable) {
            if (!cache.playDirector) {
                // The resolver is the PlayableDirector that owns the graph; the cast yields null
                // otherwise.
                cache.playDirector = playable.GetGraph ().GetResolver () as PlayableDirector;
            }
            return cache.playDirector;
        }

        // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            const bool isBackgroundTimeline = true;

            int inputCount = playable.GetInputCount ();
            bool anyClipActive = false;
            Camera cam = playerData as Camera;
            bool earlyOut = false;
            if (cam == null) { return; }
            // This call is made only to fill cache.playDirector, which the cameraTools property
            // needs before it can be read.
            director (playable);
            // When the tools are null, the ?. comparison is null rather than true, so processing
            // continues.
            if (cameraTools?.IsBackgroundTimeline == isBackgroundTimeline) { return; }

            for (int i = 0; i < inputCount; ++i) {
                // Weights of 0.1 or less count as inactive; for example, 0.05 early in a blend-in
                // does not activate the camera.
                anyClipActive |= (playable.GetInputWeight (i) > 0.1f);
            }

            if (Application.isPlaying) {
                // earlyOut ends up true only when both the director and the tools exist, and in
                // that case the GameObject toggling below is skipped.
                if (earlyOut = (null != director (playable))) {
                    if (earlyOut = (null != cameraTools)) {
                        CameraDirector cd = cameraTools.CameraDirector;
                        // If the CameraDirector is null, no switch happens, but earlyOut is still
                        // true.
                        if (cd && anyClipActive && (cd.activeCamera != cam)) {
                            cd.AddCamera (cam, false);
                            cd.SetActiveCamera (cam, cameraTools.CurrentCameraFocusObject);
                        }
                    }
                }
            }

            if (!earlyOut) {
                if (wasActiveLastFrame != anyClipActive) {
                    cam.gameObject.SetActive (anyClipActive);
                }
            }
            wasActiveLastFrame = anyClipActive;
        }
    }
}
