/*
 * Holds the tarot stage's editor-set settings (cameras, markers, card template and draw order) and
 * turns its ink text assets into Story objects on Compile: one intro story and one story per card
 * type. Callers look these stories up by card type, so Compile has to run before HaveOneShot,
 * GetOneShot or IntroStory return anything useful.
 */
using System.Collections.Generic;
using UnityEngine;

using fenlarix.rip;
using System;
using Ink.Runtime;

namespace fenlarix.rip
{
    [Serializable]
    public class CardConfig
    {
        public TarotCardDataSO cardDataSO;
        public TextAsset inkFile;
    }

    [Serializable]
    public class EncounterStageConfigDataTarot : EncounterStageConfigData
    {
        public CameraSettingsSO tarotDeckCam;
        public MarkerSO deckCamMarker;
        public MarkerSO boardCamMarker;

        public InteractionSO conversationSO;
        public TextAsset introConversation;

        public int cardDeckSize = 22;

        public GameObject tarotCardTemplate;
        public CardConfig[] cardDrawOrder;

        public MarkerSO examinationMarker;
        public MarkerSO tempDeckMarker;
        public MarkerSO[] boardPositionMarkers;

    }

    [CreateAssetMenu(fileName = "EncounterStageConfig_Tarot", menuName = "Scriptable Objects/Encounter/EncounterStageConfigDataTarot", order=1)]
    public sealed class EncounterStageConfigDataTarotSO : EncounterStageConfigDataSO
    {
        [SerializeField]
        public EncounterStageConfigDataTarot data;

        Story introStory;
        Dictionary<eTarotCard, Story> oneShotStories = new Dictionary<eTarotCard, Story>();

        public EncounterStageConfigDataTarotSO()
        {

        }

        /// <summary>
        /// Compile can run again: the one-shot table is cleared and rebuilt, while the intro story
        /// is replaced only when an intro asset is set.
        /// </summary>
        public override void Compile()
        {
            LoadIntroStory();
            LoadOneShots();
        }

        public Story IntroStory => introStory;

        public bool HaveOneShot(eTarotCard key)
        {
            return oneShotStories.ContainsKey(key);
        }

        public bool GetOneShot(eTarotCard key, out Story story)
        {
            return oneShotStories.TryGetValue(key, out story);
        }

        void LoadIntroStory()
        {
            // With no intro asset, introStory keeps whatever a previous Compile left, which is
            // null before any Compile.
            if (data?.introConversation != null)
            {
                introStory = new Story(data.introConversation.text);
            }
        }

        void LoadOneShots()
        {
            oneShotStories.Clear();

            if (data.cardDrawOrder != null)
            {
                for (int i = 0; i < data.cardDrawOrder.Length; i++)
                {
                    TextAsset _inkFile = data.cardDrawOrder[i].inkFile;
                    if (_inkFile != null)
                    {
                        var _story = new Story(_inkFile.text);
                        // Stories are keyed by card type, so a later draw-order entry with the
                        // same type replaces the earlier one. An entry without an ink file adds
                        // nothing, so HaveOneShot returns false for that card.
                        oneShotStories[data.cardDrawOrder[i].cardDataSO.Type] = _story;
                    }
                }
            }
        }
    }
}
