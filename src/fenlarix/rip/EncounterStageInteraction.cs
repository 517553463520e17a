/*
 * Runs an interaction stage. On begin it looks up the configured interaction, subscribes to its
 * end event and starts it. When that interaction ends, the stage reports RoundWin to the sequence
 * listener. Terminate unsubscribes and asks the interaction to end.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class EncounterStageInteraction : EncounterStage
    {
        public EncounterStageConfigDataInteractionSO dataSO = null;

        public EncounterStageInteraction()
        {

        }

        public override EncounterStageType Type => EncounterStageType.Interaction;

        public override void BuildStage() { }

        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStageInteraction '{0}' has begun", name);

            // The as-cast yields null when the config asset is another type; FireInteraction then
            // returns early, nothing starts and no result is ever reported.
            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataInteractionSO;
            FireInteraction();
        }

        public override void Terminate()
        {
            var interactionSO = dataSO?.data?.interaction;
            {
                var interaction = interactionSO?.Interaction?.Get();
                if (interaction != null)
                {
                    interaction.OnInteractionEnded -= InteractionEnded;
                    interaction.OnTerminationRequisiteEnd(null);
                }
            }
        }

        private void FireInteraction()
        {
            if (dataSO == null) { return; }

            var interactionSO = dataSO ? dataSO.data?.interaction : null;
            var interaction = interactionSO ? interactionSO.Interaction?.Get() : null;

            // Without a live interaction the stage only logs the error and never reports a result.
            if (interaction == null)
            {
                Debug.LogError($"interactionSO {(dataSO != null ? dataSO.name : "<unknown>")} doesn't have an active interaction. If you want this EncounterStage to trigger this interaction, make sure it's " +
                    $"set up and loaded.");
            }
            else
            {
                interaction.OnInteractionEnded += InteractionEnded;
                interaction.OnCustomStart();
            }
        }

        /// <summary>
        /// Every end of the interaction counts as a win; this stage has no other outcome.
        /// </summary>
        private void InteractionEnded(IInteraction interaction)
        {
            // Unsubscribing here keeps a later end of the same interaction from reporting the
            // stage result a second time.
            interaction.OnInteractionEnded -= InteractionEnded;
            // Notify listeners we're done
            eEncounterStageResult result = eEncounterStageResult.RoundWin;
            Debug.LogFormat("Stage {0} ended with result {1}", name, result.ToString());
            FireSequenceResultCallback(result);
        }
    }
}
