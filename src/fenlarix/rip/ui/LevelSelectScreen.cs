/*
 * Builds the level select list at Start. It instantiates one button prefab per scene in each
 * non-null chapter, parents it under the scroll menu and caches the SaveDataManager singleton.
 * Pressing a button calls LoadLevel, which clears save data and input blocks before loading that
 * chapter and scene with a fade out to black.
 */
using System;
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class LevelSelectScreen : MonoBehaviour
    {
        [SerializeField] private ChapterDataSO[] _chapterData;
        [SerializeField] private GameObject _levelSelectButtonPrefab;

        [SerializeField] private GameObject _screenContentGO;
        [SerializeField] private GameObject _scrollMenuGO;

        private SaveDataManager _saveDataManager;

        // Start is called before the first frame update
        void Start()
        {
            for (int i = 0; i < _chapterData.Length; i++)
            {
                ChapterDataSO chapterData = _chapterData[i];
                // Null chapter slots are skipped, but a null scene inside a chapter makes the
                // button's Initialise throw.
                if (chapterData != null)
                {
                    for (int j = 0; j < chapterData.SceneList.Length; j++)
                    {
                        GameObject newButton = Instantiate(_levelSelectButtonPrefab);
                        SceneDataSO sceneData = chapterData.SceneList[j];
                        LevelSelectMenuButtonController newButtonController =
                            newButton.GetComponentInChildren<LevelSelectMenuButtonController>();
                        newButtonController.Initialise(chapterData, sceneData, this);

                        // worldPositionStays is true, so the button keeps its world position when
                        // reparented.
                        newButton.transform.SetParent(_scrollMenuGO.transform, true);
                    }
                }
            }

            _saveDataManager = Singleton<SaveDataManager>.Instance;
            Singleton<SaveDataManager>.Persist = true;
        }

        public void LoadLevel(ChapterDataSO chapterData, SceneDataSO sceneData)
        {
            //Don't reload save

            Singleton<SaveDataManager>.Instance.CleanSaveData();
            // Save data is cleaned first so the chosen level starts fresh, then input blocks are
            // cleared, and only then does the load begin.
            InputManager.ClearBlocks();
            Chapter.LoadChapterAndScene(chapterData, sceneData, FadeOut.FadeType.OutToBlack);
        }

        private void InitiateLoadOfNextLevel(ChapterDataSO chapterData, String nextScene)
        {
            // This order is important and shouldn't be switched round. 
            this.gameObject.transform.position = Vector3.zero;
            // The scene is passed only through SetLevelToLoad, with null given to
            // LoadChapterAndScene.
            _saveDataManager.SetLevelToLoad(nextScene);
            Chapter.LoadChapterAndScene(chapterData, null, FadeOut.FadeType.OutToBlack);
        }
    }
}
