using System;
using UnityEngine;

using fenlarix.rip;

#if UNITY_EDITOR
using UnityEditor;
using NUnit.Framework;
#endif


namespace fenlarix.rip
{
    [Serializable]
    public class StageResultOverride
    {
        public eEncounterStageResult baseResult;
        public eEncounterStageResult overrideResult;
    }

    [Serializable]
    public class StageSequenceData
    {
        public EncounterStageType stageType;
        public EncounterStageConfigDataSO configDataSO;
        public StageResultOverride[] resultOverrides;
        public StageSequenceSO onWin;
        public StageSequenceSO onDraw;
        public StageSequenceSO onLose;
        public StageSequenceSO onLoseB;
        public StageSequenceSO[] onWinSecondaries;
        public StageSequenceSO[] onDrawSecondaries;
        public StageSequenceSO[] onLoseSecondaries;
        public StageSequenceSO[] onLoseBSecondaries;
        public InteractionSO[] preTriggers;
        public InteractionSO[] postTriggers;
    }

    [CreateAssetMenu(fileName = "EncounterStageSequence", menuName = "Scriptable Objects/Encounter/StageSequence", order=1)]
    public sealed class StageSequenceSO : ScriptableObject, IEntityID
    {
        [SerializeField]
        public StageSequenceData data;

        [SerializeField, HideInInspector]
        EntityID id = new EntityID();

        public StageSequenceSO()
        {

        }

        /// <summary>
        /// Return EncounterStageType of the data, if available
        /// </summary>
        public EncounterStageType Type => data.stageType;

        /// <summary>
        /// Compile the stage's config data, if available.
        /// </summary>
        public void CompileConfigData()
        {
            if (data == null) { return; }
            var configData = data.configDataSO;
            if (configData == null) { return; }

            configData.Compile();
        }

        // Given the stage's natural result, use the set of result overrides to return
        // a new result, if available. If our override is invalid, or the given result
        // is invalid, return the given result unchanged.
        public eEncounterStageResult GetStageResultOverride(eEncounterStageResult result)
        {
            if (result == eEncounterStageResult.INVALID)
            {
                UnityEngine.Debug.LogErrorFormat("Stage Result Override for StageSequence '{0}' has been given an INVALID result to check against", name);
                return result;
            }

            if (data?.resultOverrides != null)
            {
                for (int i = 0; i < data.resultOverrides.Length; i++)
                {
                    var _o = data.resultOverrides[i];
                    if (result == _o.baseResult)
                    {
                        var _out = _o.overrideResult;
                        if (_out == eEncounterStageResult.INVALID)
                        {
                            UnityEngine.Debug.LogErrorFormat("Stage Result Override for StageSequence '{0}' would like to return an override for result {1}, but the override is set to INVALID. Strange behaviour likely to be experienced...", name, result);
                        }
                        else
                        {
                            return _out;
                        }
                    }
                }
            }

            return result;
        }

        public EntityID Id => id;
        public System.Guid uid => id.Guid;
        public string GuidAsString => id.GuidAsString;
    }
}
