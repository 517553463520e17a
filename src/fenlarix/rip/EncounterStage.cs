using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// One stage of an encounter. Begin configures it from a sequence asset and it reports its
    /// outcome through OnResult.
    /// </summary>
    public abstract class EncounterStage : MonoBehaviour
    {
        public abstract EncounterStageType Type { get; }

        public Interaction sceneSetup;

        private Camera stageCamera = null;
        protected StageSequenceSO sequenceSO = null;
        protected bool running = false;
        protected bool isSecondary = false;
        private EncounterDirector director;

        public EncounterDirector Director { get => director; set => director = value; }
        /// <summary>
        /// Looked up lazily and cached once found; a null result is looked up again on the next
        /// access.
        /// </summary>
        protected Camera StageCamera => stageCamera == null ? (stageCamera = sequenceSO?.data?.configDataSO?.stageCamera?.Instance?.Camera) : stageCamera;

        protected event EncounterStageResultCallback OnResult;

        /// <summary>
        /// Removing before adding means the same callback is never registered twice.
        /// </summary>
        public void SetSequenceResultCallback(EncounterStageResultCallback callback)
        {
            OnResult -= callback;
            OnResult += callback;
        }

        // Primary function to start a stage within an encounter's sequence. Each implementation of
        // the EncounterStage class should override BeginSequence to initialise its own gameplay or
        // narrative event to start the associated gameplay on the appropriate object.
        public void Begin(StageSequenceSO so, bool secondary)
        {
            // These must be set before the steps below, which all read sequenceSO.
            sequenceSO = so;
            isSecondary = secondary;

            // Order matters: the camera is live before pre-triggers fire, and both happen before
            // stage-specific gameplay starts.
            ActivateCamera();
            DoPreTriggers();
            BeginSequence();
        }

        // Make sure our camera for this encounter section is selected
        // BUT KEEP IN MIND THE CAMERA OBJECT TENDS TO START COMPLETLEY DEACTIVATED,
        // SO UPDATE WILL NOT RUN.
        public void ActivateCamera()
        {
            // Reading StageCamera fills the cached stageCamera field used on the next two lines.
            if (StageCamera)
            {
                // Register our camera gameobject and activate it, set it as our base camera.
                CameraDirector.director?.AddCamera(stageCamera, false);
                CameraDirector.director?.SetActiveCamera(stageCamera);
            }
        }

        /// <summary>
        /// Post-triggers run before listeners hear the result, so they fire even if a listener
        /// starts the next stage.
        /// </summary>
        protected void FireSequenceResultCallback(eEncounterStageResult result)
        {
            DoPostTriggers();

            OnResult?.Invoke(sequenceSO, result, isSecondary);
        }

        private void DoPreTriggers()
        {
            // Throws if the sequence asset has no data.
            DoTriggers(sequenceSO.data.preTriggers);
        }

        private void DoPostTriggers()
        {
            DoTriggers(sequenceSO.data.postTriggers);
        }

        private void DoTriggers(InteractionSO[] triggers)
        {
            // If we have a nonzero number of interactions to test as a trigger
            if (triggers != null)
            {
                // Only add unique components to this list
                List<MonoBehaviour> activeTriggers = new List<MonoBehaviour>();

                // Iterate through the list. Each InteractionSO assigned has an actual Interaction MonoBehaviour attached
                // to it. We need the ITriggerable interface, which ideally every InteractionTrigger would have.
                foreach (var entity in triggers)
                {
                    // Entries with no interaction or no ITriggerable component are skipped.
                    var interactionTriggerable = entity?.Interaction?.gameObject?.GetComponent<ITriggerable>() as MonoBehaviour;

                    if (interactionTriggerable)
                    {
                        // Several entries pointing at the same object fire it only once.
                        activeTriggers.AddUnique(interactionTriggerable);
                    }
                }

                // Trigger events in the entire list
                if (activeTriggers.Count > 0)
                {
                    // All collected triggers fire in one call.
                    Triggerable.TriggerEvents(activeTriggers);
                }
            }
        }

        // Implementor should build the stage elements' configurations here.
        public abstract void BuildStage();

        // Config data should be initialised and ready to go, and at this point the environment should
        // have already been set up in its default starting state, and our stage should accept
        // visitation.
        protected abstract void BeginSequence();

        // Stops the stage and releases anything it is listening to.
        public abstract void Terminate();

    }
}
