/*
 * Config asset for a stage that runs a single interaction asset. Compile has nothing to prepare,
 * so the referenced InteractionSO is used as assigned.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
    [Serializable]
    public class EncounterStageConfigDataInteraction
    {
        public InteractionSO interaction;
    }

    [CreateAssetMenu(fileName = "EncounterStageConfig_Interaction", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataInteraction", order = 1)]
    public sealed class EncounterStageConfigDataInteractionSO : EncounterStageConfigDataSO
    {
        #region Inspector
        [SerializeField]
        public EncounterStageConfigDataInteraction data;
        #endregion

        public override void Compile()
        {

        }
    }
}
