/*
 * Serializable settings for a combat stage: cameras, the prompt, the two fighters with their marks
 * and animator controllers, animator parameters to set, starting health, health-based fight-state
 * markers, audio events and camera caching flags. The asset's Compile does nothing, so the data is
 * used as authored.
 */
using System;
using UnityEngine;
namespace fenlarix.rip
{
    /// <summary>
    /// One animator parameter to set for a participant. The value is stored as a string whatever
    /// the parameter type.
    /// </summary>
    [Serializable]
    public class AnimatorInitialiseData
    {
        public eParticipant participant;
        public string parameterName = null;
        public eAnimatorParameterType type;
        public string value = null;
    }


    [Serializable]
    public class EncounterStageConfigDataCombat
    {
        //MISC
        public bool useFades = true;

        public CameraSettingsSO defaultCamera = null;
        public CameraSettingsSO attackCamera = null;
        //PROMPT
        public ePromptType promptType = ePromptType.ActiveReload;
        /// <summary>
        /// Settings for the prompt, whose kind promptType selects (ActiveReload by default).
        /// </summary>
        public ActiveReloadBarData promptData;
        public bool useDodgePromptAsStrike = false;

        //FIGHTER DATA
        //ANTAGONIST
        public EntitySO antagonistESO = null;
        public Transform antagonistMark = null;
        public MarkerSO antagonistMarkerSO = null;
        public RuntimeAnimatorController antagonistAnimController = null;
        //HERO
        public EntitySO heroESO = null;
        public Transform heroMark = null;
        public MarkerSO heroMarkerSO = null;
        public RuntimeAnimatorController heroAnimController = null;
        //ALL
        public AnimatorInitialiseData[] animatorInitialiseList = null;

        //COMBAT GAME RULES
        public int heroStartHealth = 3;
        public int antagonistStartHealth = 5;
        public int dodgesRemainingUntilDrawGame = -1;
        /// <summary>
        /// Each marker pairs a participant, a health value and a fight state. With the defaults and
        /// an antagonist starting at 5 health, antagonist health 5, 3, 2 and 1 pairs with
        /// Active_Stage1 through Active_Stage4, and 0 pairs with Win. Hero health 0 pairs with
        /// Lose, and referee 0 pairs with Draw.
        /// </summary>
        public HealthBasedStageChangeMarker[] stageChangeMarkers =
        {
            new HealthBasedStageChangeMarker(eParticipants.Antagonist,0,eFightState.Win),
            new HealthBasedStageChangeMarker(eParticipants.Hero, 0, eFightState.Lose),
            new HealthBasedStageChangeMarker(eParticipants.Referee, 0, eFightState.Draw),
            new HealthBasedStageChangeMarker(eParticipants.Antagonist,5,eFightState.Active_Stage1),
            new HealthBasedStageChangeMarker(eParticipants.Antagonist,3,eFightState.Active_Stage2),
            new HealthBasedStageChangeMarker(eParticipants.Antagonist,2,eFightState.Active_Stage3),
            new HealthBasedStageChangeMarker(eParticipants.Antagonist,1,eFightState.Active_Stage4),
        };

        public double startDelay = 0.0f;
        public TimedEventDataSO timedEventData = null;

        /// <summary>
        /// Audio events for three combat phases and for the win, lose and draw outcomes.
        /// </summary>
        public TriggerAKEventData combatStage1AKEvent = null;
        public TriggerAKEventData combatStage2AKEvent = null;
        public TriggerAKEventData combatStage3AKEvent = null;
        public TriggerAKEventData combatStageWinAKEvent = null;
        public TriggerAKEventData combatStageLoseAKEvent = null;
        public TriggerAKEventData combatStageDrawAKEvent = null;

        public bool cacheCameraOnCombatStart = true;
        public bool revertCameraOnCombatEnd = true;

    }

    [CreateAssetMenu(fileName = "EncounterStageConfig_Combat", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataCombat", order = 1)]
    public sealed class EncounterStageConfigDataCombatSO : EncounterStageConfigDataSO
    {
        #region Inspector
        [SerializeField]
        public EncounterStageConfigDataCombat data = null;
        #endregion

        public override void Compile()
        {

        }
    }
}
