/*
 * Config for a narrative stage: a conversation interaction, an Ink source file, and the names of
 * Ink variables tied to the win, draw, lose and lose-B outcomes.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
    [Serializable]
    public class EncounterStageConfigDataNarrative
    {
        public InteractionSO conversationSO;
        public TextAsset inkFile;

        public string winInkVariable;
        public string drawInkVariable;
        public string loseInkVariable;
        public string loseBInkVariable;
    }

    [CreateAssetMenu(fileName = "EncounterStageConfig_Narrative", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataNarrative", order = 1)]
    public sealed class EncounterStageConfigDataNarrativeSO : EncounterStageConfigDataSO
    {
        #region Inspector
        [SerializeField]
        public EncounterStageConfigDataNarrative data;
        #endregion

        private Ink.Runtime.Story story;
        public Ink.Runtime.Story Story { get { return story; } }

        /// <summary>
        /// Builds a new Ink Story from the file text on each Compile. With no inkFile, Story keeps
        /// its previous value, which is null before any build.
        /// </summary>
        public override void Compile()
        {
            if (data.inkFile)
            {
                story = new Ink.Runtime.Story(data.inkFile.text);
            }
        }
    }
}
