/*
 * Connects the main menu's buttons to game flow. Initialise reads whether a save exists, passes
 * that to the MainMenu and subscribes its handlers to the menu's callbacks and to the save
 * manager's load-failure event. Starting a new game cleans save data, clears input blocks and
 * loads the new-game chapter and scene with a fade to black; it asks through a yes/no dialogue
 * first when a save exists and the game is not complete. Continue hands the continue chapter and
 * scene to SaveDataManager.LoadSaveGame, other screens are swapped in through the FrontEndManager,
 * and the close handlers return to this object's own screen.
 */
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip.ui
{
    public sealed class MainMenuScreen : MonoBehaviour
    {
        private FrontEndManager _frontEndManager;
        private FrontEndScreenController _frontEndScreenController;

        [SerializeField] private FrontEndScreenController settingsScreen;
        [SerializeField] private FrontEndScreenController debugChapterSelectScreen;
        [SerializeField] private FrontEndScreenController exitScreen;
        [SerializeField] private FrontEndScreenController saveDataLoadFailedScreen;

        [SerializeField] private ChapterDataSO _newGameChapterData;
        [SerializeField] private SceneDataSO _newGameSceneData;
        [SerializeField] private ChapterDataSO _continueGameChapterData;
        [SerializeField] private SceneDataSO _continueGameSceneData;
        [SerializeField] private DialogueBox _dialogueBox;
        
        [SerializeField] private bool _debugSaveGameExists;
        [SerializeField] private MainMenu mainMenu;
        
        private bool isInitialised;
        
        private void Awake()
        {
            // Reset to false at Awake, whatever the Inspector holds.
            _debugSaveGameExists = false;
            // The settings, debug, close and load-failure handlers use this manager to switch
            // screens.
            _frontEndManager = FindObjectOfType<FrontEndManager>();
            // The close handlers return to this screen.
            _frontEndScreenController = GetComponentInChildren<FrontEndScreenController>(true);
        }

        void Start()
        {
            Initialise();
        }

        void OnDestroy()
        {
        }

        public void Initialise()
        {
            // Guard so handlers are subscribed only once; each extra += would make a handler run
            // again per event.
            if (isInitialised)
            {
                return;
            }

            bool saveGameExists = SaveDataManager.SaveGameExists();
            
            // Without a menu, Initialise returns before setting isInitialised, so a later call
            // tries again.
            if (mainMenu == null)
            {
                return;
            }
            
            mainMenu.Initialise(saveGameExists);
            // The menu's start-game callback runs OnStartGameButtonPressed, which starts fresh
            // with no prompt. The new-game callback runs OnNewGameButtonPressed, which may prompt.
            mainMenu.OnStartGameCallback += OnStartGameButtonPressed;
            mainMenu.OnNewGameCallback += OnNewGameButtonPressed;
            mainMenu.OnContinueGameCallback += OnContinueGameButtonPressed;
            mainMenu.OnQuitGameCallback += OnQuitGameButtonPressed;
            mainMenu.OnSettingsCallback += OnSettingsButtonPressed;
            mainMenu.OnDebugLoadChapterCallback += OnDebugLoadChapterButtonPressed;
            // When this event fires, OnSaveDataLoadFailed shows the load-failed screen.
            Singleton<SaveDataManager>.Instance.OnLoadDataFailed += OnSaveDataLoadFailed;

            isInitialised = true;
        }

        public void OnStartGameButtonPressed()
        {
            Debug.Log($"NEW GAME BUTTON PRESSED!");
            // Deselects the menu buttons, then loads with no confirmation even if a save exists.
            mainMenu.DeselectAllButtons();
            
            Singleton<SaveDataManager>.Instance.CleanSaveData();
            InputManager.ClearBlocks();
            Chapter.LoadChapterAndScene(_newGameChapterData, _newGameSceneData, FadeOut.FadeType.OutToBlack);
        }

        public void OnNewGameButtonPressed()
        {
            Debug.Log($"START GAME BUTTON PRESSED!");

            bool saveGameExists = SaveDataManager.SaveGameExists();
            // Example: a save exists and GameState.GameComplete is false, so ask first. With no
            // save, or with a completed game, the new game starts straight away.
            bool needsConfirm = (saveGameExists && !GameState.GameComplete);

            if (needsConfirm)
            {
                // The dialogue calls OnNewGameConfirm on yes and OnNewGameCancel on no.
                _dialogueBox.InitialiseYesNoDialogue("Starting a New Game will overwrite your save.\nContinue?", OnNewGameConfirm, OnNewGameCancel);
                _dialogueBox.Show(true);
            }
            else
            {
                // The same three steps as OnNewGameConfirm, in the same order: clean the save,
                // clear input blocks, then load with a fade out.
                Singleton<SaveDataManager>.Instance.CleanSaveData();
                InputManager.ClearBlocks();
                Chapter.LoadChapterAndScene(_newGameChapterData, _newGameSceneData, FadeOut.FadeType.OutToBlack);
            }
        }

        public void OnContinueGameButtonPressed()
        {
            // Loading is left to SaveDataManager. The OnLoadDataFailed subscription from
            // Initialise shows the failure screen if that event fires.
            Debug.Log($"CONTINUE BUTTON PRESSED!");
            // The continue chapter and scene are passed.
            SaveDataManager.LoadSaveGame(_continueGameChapterData, _continueGameSceneData);
        }

        public void OnChapterSelectButtonPressed()
        {
            Debug.Log($"CHAPTER SELECT BUTTON PRESSED!");
        }

        public void OnSettingsButtonPressed()
        {
            Debug.Log($"SETTINGS BUTTON PRESSED!");
            mainMenu.DeselectAllButtons();
            // Hides this screen and shows settings; OnSettingsScreenClosed brings this one back.
            _frontEndManager.SetFrontEndScreen(settingsScreen);
        }

        public void OnQuitGameButtonPressed()
        {
            Debug.Log($"QUIT BUTTON PRESSED");
            mainMenu.DeselectAllButtons();
            
            // Quitting happens only through OnQuitGameConfirm.
            _dialogueBox.InitialiseYesNoDialogue("Really quit game?", OnQuitGameConfirm, OnQuitGameCancel);
            _dialogueBox.Show(true);
        }

        public void OnExtrasButtonPressed()
        {
            Debug.Log($"EXTRAS BUTTON PRESSED!");
        }

        public void OnDebugLoadChapterButtonPressed()
        {
            Debug.Log($"CHAPTER SELECT BUTTON PRESSED!");
            // Unlike the settings handler, this does not deselect the menu buttons first.
            _frontEndManager.SetFrontEndScreen(debugChapterSelectScreen);
        }

        public void OnSettingsScreenClosed()
        {
            // Returns to the screen controller found under this object in Awake.
            _frontEndManager.SetFrontEndScreen(_frontEndScreenController);
        }

        public void OnDebugLoadChapterScreenClosed()
        {
            _frontEndManager.SetFrontEndScreen(_frontEndScreenController);
        }

        public void OnSaveDataLoadFailed()
        {
            // Switches screens when the save manager raises its event, whichever screen is
            // current.
            _frontEndManager.SetFrontEndScreen(saveDataLoadFailedScreen);
        }


        public void OnQuitGameConfirm()
        {
            Application.Quit();
        }
        
        public void OnQuitGameCancel()
        {
            //Cancel button ?
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, gameObject);
            // Plays the screen-close sound before hiding the dialogue.
            _dialogueBox.Hide();
        }
        
        public void OnNewGameConfirm()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, gameObject);
            // Hides the dialogue before cleaning save data and loading, matching the no-prompt
            // path.
            _dialogueBox.Hide();
            Singleton<SaveDataManager>.Instance.CleanSaveData();
            InputManager.ClearBlocks();
            Chapter.LoadChapterAndScene(_newGameChapterData, _newGameSceneData, FadeOut.FadeType.OutToBlack);
        }
        public void OnNewGameCancel()
        {
            //Cancel button ?
            AkSoundEngine.PostEvent(AkEventId.PLAY_SCREEN_CLOSE, gameObject);
            _dialogueBox.Hide();
        }
    }
}
