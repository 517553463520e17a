/*
 * Runs a combat stage by attaching a FightChoreographer to the stage's object at build time, then
 * handing it the combat config and restarting the fight when the sequence begins. When the fight
 * reports its result, the stage records on the director's blackboard whether it was won and passes
 * the result to the sequence listener.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class EncounterStageCombat : EncounterStage
    {
        private EncounterStageConfigDataCombatSO dataSO = null;
        public EntitySO fightChoreographerSO;
        private FightChoreographer combat = null;



        public EncounterStageCombat()
        {

        }

        public override EncounterStageType Type => EncounterStageType.Combat;

        public void CompileSequenceSO()
        {

        }

        public override void BuildStage()
        {
            // BuildStage must run before Begin, because a null choreographer makes
            // InitialiseCombat do nothing and the stage then never reports a result.
            combat = gameObject.AddComponent<FightChoreographer>();
        }

        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStageCombat '{0}' has begun", name);

            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataCombatSO;
            InitialiseCombat();
        }

        public override void Terminate()
        {
            combat.UnsetFightResultCallback(OnCombatDone);
            combat.TerminateCombat();
        }

        private void InitialiseCombat()
        {
            // Registering the callback before RestartCombat means a result raised while the fight
            // starts still reaches OnCombatDone.
            if (combat)
            {
                // Register to know when our combat encounter is done
                combat.SetFightResultCallback(OnCombatDone);

                // Set this encounter initialisation up with our initial configuration
                combat.SetData(dataSO);

                // Start our fight chor
                combat.RestartCombat();
            }
        }

        /// <summary>
        /// FightWon becomes 1 only for RoundWin and 0 for every other result, so RoundLose stores
        /// 0.
        /// </summary>
        private void OnCombatDone(eEncounterStageResult result)
        {
            // Stop listening
            combat.UnsetFightResultCallback(OnCombatDone);

            // Update the director's knowledge
            Director.SetBlackboardValue("FightWon", result == eEncounterStageResult.RoundWin ? 1 : 0);

            // Notify listeners we're done
            Debug.LogFormat("Stage {0} ended with result {1}", name, result.ToString());
            FireSequenceResultCallback(result);
        }
    }
}
