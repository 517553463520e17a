/*
 * A menu button for one scene. LevelSelectScreen calls Initialise with the chapter, the scene and
 * itself, the label is set on all three text states, and selecting the button asks that screen to
 * load the stored chapter and scene.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [System.Serializable]
    public sealed class LevelSelectMenuButtonController : MenuButtonController
    {
        [SerializeField] public Text _normalText;
        [SerializeField] public Text _highlightText;
        [SerializeField] public Text _selectText;

        private LevelSelectScreen _levelSelectScreen;
        private ChapterDataSO _chpaterDataSO;
        private SceneDataSO _sceneDataSO;

        public override void Select()
        {
            // Runs the base selection visuals first, then starts the load. Initialise must have
            // run before this, or there is no screen to call.
            base.Select();
            _levelSelectScreen.LoadLevel(_chpaterDataSO, _sceneDataSO);
        }

        public void Initialise(ChapterDataSO chapterData, SceneDataSO sceneData, LevelSelectScreen levelSelectScreen)
        {
            // All three arguments are required because Select later uses each of them.
            if (chapterData == null)
            {
                throw new Exception("Chapter data is null!");
            }
            if (sceneData == null)
            {
                throw new Exception("Scene data is null!");
            }
            if (levelSelectScreen == null)
            {
                throw new Exception("LevelSelectScreen is null!");
            }

            _chpaterDataSO = chapterData;
            _sceneDataSO = sceneData;
            _levelSelectScreen = levelSelectScreen;

            SetText(_sceneDataSO.MenuName);
        }

        public void SetText(string text)
        {
            //Localise text
            string SerializedText = ScriptLocalization.Get(text);
            // When localisation returns null, the raw key is shown instead.
            if (SerializedText == null)
            {
                SerializedText = text;
            }
            
            // The same text goes to the select, highlight and normal labels, so switching state
            // never changes the wording.
            _selectText.text    = SerializedText;
            _highlightText.text = SerializedText;
            _normalText.text    = SerializedText;
        }
    }
}
