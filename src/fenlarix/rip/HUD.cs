/*
 * Builds, owns and drives the game's persistent heads-up display. Game init instantiates a HudUI
 * prefab from Resources and hangs the inventory, dialogue box, potions, movie screen, subtitles,
 * journal, examine and pause-menu pieces off its attach points, in an order where later steps use
 * earlier results. Gameplay events push and pop states on GuiViewController, and that controller's
 * visible/hidden callbacks, together with UIElementsConfig changes, come back here to switch
 * individual elements on or off. Pop-up screens go through BlurCameras, which tweens one shared
 * CameraBlurData and then runs a callback that shows the screen or pops its state. Scene setup
 * runs through the StageCoordinator's ISceneSetup callbacks, and OnGameQuit tears the display down
 * so that RebuildHUD can create it again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using fenlarix.rip.ui;

using UnityStandardAssets.ImageEffects;

namespace fenlarix.rip
{
    /// <summary>
    /// Singleton HUD component that also takes part in StageCoordinator scene setup. Many of its
    /// public members either forward a request to GuiViewController or switch a HudUI child on or
    /// off, so nearly everything here depends on hudUI having been created by DoGameInit.
    /// </summary>
    public sealed class HUD : Singleton<HUD>, ISceneSetup
    {
        #region Private Members

        /// <summary>
        /// Root instance of the HudUI prefab. It is null before game init and after TearDownHUD,
        /// which is why several accessors and show methods test it before use.
        /// </summary>
        private HudUI hudUI;
        /// <summary>
        /// Guards one-time creation of the HUD objects. It is cleared at the start of
        /// AwakeSingleton and by TearDownHUD.
        /// </summary>
        private bool gameInitComplete;
        /// <summary>
        /// Cleared by OnSceneSetupStart and set by DoSceneInit, so the per-scene work runs once for
        /// each scene.
        /// </summary>
        private bool sceneInitComplete;

        /// <summary>
        /// Seconds that ShowDialogueChoices waits, through Invoke, before it turns on the lead-line
        /// panel after showing the choice panel.
        /// </summary>
        [SerializeField]
        private float TimeToWaitBeforeDisplayingDialogueChoiceLeadLinePanel;

        private fenlarix.rip.ui.TutorialDialogue tutorialDialogue;
        private fenlarix.rip.ui.JournalDialogue inGameJournalDialogue;
        private fenlarix.rip.ui.InventoryObjectDialogue _inventoryObjectDialogue;
        private fenlarix.rip.ui.InventoryObjectDialogue _collectableObjectDialogue;
        private fenlarix.rip.ui.InventoryScreen _inventoryScreen;
        private DialogueBox _dialogueBox;
        private fenlarix.rip.ui.PotionsUI _potionsUI;
        private fenlarix.rip.ui.PauseMenuScreen _pauseMenuScreen;
        private MovieScreen _movieScreen;
        private DebugUI _debugUI;
        private fenlarix.rip.ui.InteractionPanelController interactionPanelController;
        /// <summary>
        /// Single slot for the conversation that receives the next choice click. Registering
        /// another conversation replaces it, and each option handler clears it after forwarding one
        /// index.
        /// </summary>
        private Conversation ConversationWaitingForDialogueChoice;
        private SubtitleController _subtitleController;
        private fenlarix.rip.ui.InventoryShowHideAnim inventoryShowHideAnim;
        private fenlarix.rip.ui.InventoryPickerController inventoryPickerController;
        private fenlarix.rip.ui.CodexMenu _codexMenu;

        private bool isJournalVisible;
        /// <summary>
        /// Set by the Shift+S toggle. While it is true, ShowSubtitles and ShowDialogueChoices force
        /// their output hidden, whatever else asks for them.
        /// </summary>
        private bool subtitlesHidden;
        /// <summary>
        /// Records whether subtitles have been asked for. The flag is kept while subtitlesHidden
        /// masks them, so toggling back can restore them.
        /// </summary>
        private bool subtitlesAreActive;
        /// <summary>
        /// Same role as subtitlesAreActive, for the dialogue choice panel: it remembers a request
        /// to show while the Shift+S toggle hides it.
        /// </summary>
        private bool dialogueIsActive;
        /// <summary>
        /// Shift+H flag. ShowInGameHud gives it priority over every view and config request.
        /// </summary>
        private bool HUDhidden;
        /// <summary>
        /// Last blur state reached. BlurCameras compares against it to skip the tween, and it is
        /// written only by OnBlurComplete and TearDownHUD.
        /// </summary>
        private bool isCameraBlurred;

        #endregion Private Members

		#region ISceneSetupInterface Accessors

        public bool GameInitComplete { get { return gameInitComplete; } }
		public bool SceneInitComplete { get { return sceneInitComplete; } }

		#endregion ISceneSetupInterface Accessors
		
        #region Public Accessors

        public fenlarix.rip.ui.TutorialDialogue TutorialDialogue              { get { return tutorialDialogue;                    } }

        public fenlarix.rip.ui.JournalDialogue InGameJournalDialogue               { get { return inGameJournalDialogue;                     } }

        public fenlarix.rip.ui.InventoryObjectDialogue InventoryObjectDialogue             { get { return _inventoryObjectDialogue;            } }
        public fenlarix.rip.ui.InventoryObjectDialogue CollectableObjectDialogue           { get { return _collectableObjectDialogue;          } }

        public fenlarix.rip.ui.InventoryScreen InventoryScreen                  { get { return _inventoryScreen;                   } }

        public DialogueBox DialogueBox                     { get { return _dialogueBox;                       } }

        public fenlarix.rip.ui.PotionsUI PotionsUI                         { get { return _potionsUI;                          } }

        public fenlarix.rip.ui.PauseMenuScreen PauseMenuScreen                    { get { return _pauseMenuScreen;                     } }

        public MovieScreen MovieScreen                     { get { return _movieScreen;                       } }

        public DebugUI      debugUI                        { get { return _debugUI;                           } }

        /// <summary>
        /// Unlike the guarded accessors below, this reads hudUI with no null test, so it is only
        /// usable between game init and TearDownHUD.
        /// </summary>
        public Canvas Canvas                          { get { return hudUI.Canvas;                     } }

        public fenlarix.rip.ui.InteractionPanelController InteractionPanelController           { get { return interactionPanelController;              } }
        
        public Transform InventoryJournalHoverIconRoot    { get { return hudUI.InventoryJournalHoverIconRoot;        } }

        /// <summary>
        /// Reaches through the inventory screen, so it is valid only after CreateInventory has set
        /// _inventoryScreen.
        /// </summary>
        public fenlarix.rip.ui.ObjectivesDataLoader ObjectivesDataLoader                { get { return InventoryScreen.Inventory.ObjectivesDataLoader;        } }

        /// <summary>
        /// These accessors return null instead of dereferencing a missing hudUI, so callers must
        /// check the result.
        /// </summary>
        public fenlarix.rip.ui.ObjectivesNotificationController ObjectivesNotificationController        { get { return hudUI==null? null : hudUI.ObjectivesNotificationController;          } }

        public fenlarix.rip.ui.MessageNotificationController MessageNotificationController       { get { return hudUI == null ? null : hudUI.MessageNotificationController;     } }

        public fenlarix.rip.ui.CameoAnim CameoAnim                        { get { return hudUI!=null? hudUI.CameoAnim : null;                     } }
        public Dictionary<fenlarix.rip.ui.EGuiViewState, fenlarix.rip.ui.GuiViewConfigDataSO> GuiViewConfigs                     { get { return hudUI!=null? hudUI.GuiViewDefaultConfigs : null;                     } }

        public Shader BlurShader                          { get { return hudUI == null ? null : hudUI.BlurShader;               } }
        public Shader BrightnessShader                    { get { return hudUI == null ? null : hudUI.BrightnessShader;         } }
        #endregion Public Accessors

        #region MonoSingleton Overrides

        /// <summary>
        /// Called when the instance is first created
        /// </summary>
        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Persist = true;
            // Subscribes OnSceneSetupStart and joins the coordinator's current setup list.
            // OnSceneSetupComplete later removes this HUD from that list, and OnSceneSetupStart
            // adds it back for the next scene.
            RegisterForOnSceneStartCallback();
            Register();
            gameInitComplete = false;
            // DOTween tweens created after this run on unscaled time, so the blur animations keep
            // moving even when Time.timeScale is zero.
            DOTween.defaultTimeScaleIndependent = true;

            if (!GameInitComplete)
            {
                try
                {
                    DoGameInit();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("HUD.DoGameInit() BORKED!!");
                    throw new System.Exception("HUD.DoGameInit() BORKED!!");
                }
                finally
                {
                    // The finally marks game init as done even when DoGameInit throws or returns
                    // early after a failed step, so OnAwake and DoSceneInit will not retry it.
                    // Only TearDownHUD clears the flag afterwards.
                    gameInitComplete = true;
                }
            }
        }

        protected override void OnDestroy()
        {
            // hudUI was marked DontDestroyOnLoad, so it does not go away with a scene and has to
            // be destroyed here explicitly, along with the event subscriptions.
            UnregisterEvents();

            if (hudUI != null && hudUI.gameObject != null)
            {
                GameObject.Destroy(hudUI.gameObject);
                hudUI = null;
            }

            // Be sure to tear down anything you've directly instantiated in AwakeSingleton()
            base.OnDestroy();

            // Unity's bool test on the coordinator skips the unsubscribe when the coordinator is
            // null or already destroyed.
            StageCoordinator sc = StageCoordinator.Instance;
            if (sc)
			{
				sc.onSceneSetupStart -= OnSceneSetupStart;
			}
        }

        /// <summary>
        /// Creates every HUD piece in a fixed order and stops at the first required step that
        /// fails, leaving later pieces null and skipping event registration and the final hide.
        /// CreateHudUI must come first, and InitialiseSubtitles must come before
        /// InitialisePauseMenu, which wires settings events into _subtitleController. The
        /// examine-object and collectable steps only log on failure and let init continue.
        /// </summary>
        private void DoGameInit()
        {
			DOTween.defaultTimeScaleIndependent = true;
            Debug.LogWarning("CAUTION: the debug define 'DEBUG_SHOWHIDE_UI_HOTKEYS_ACTIVE' is currently active. Do NOT have this enabled in final gold master!!!!!!");

            // Returns at once when init has already run. RebuildHUD therefore depends on
            // TearDownHUD having cleared the flag first.
            if (gameInitComplete)
            {
                Debug.LogWarning("Hud has already done game init. Should not be calling this method!");
                return;
            }

            // Create and initialise the HudUI object
            if (!CreateHudUI(out hudUI))
            {
                Debug.LogError("Unable to create Hud UI, check it exists in Resources and check its setup!");
                return;
            }

            // Validate all the reference points in our HUD UI object, report any that are invalid
            if (!hudUI.Validate())
            {
                Debug.LogError("HudUI contains broken references, unable to initialise HUD.");
                return;
            }

            // Ensure the journal gets initialised
            fenlarix.rip.ui.JournalLoadManager journalLoadManager = Singleton<fenlarix.rip.ui.JournalLoadManager>.Instance;

            // Instantiate and prepare the Inventory
            if (!CreateInventory())
            {
                Debug.LogError("Unable to create inventory!");
                return;
            }

            // Instantiate and prepare the Dialogue Box
            if (!CreateDialogueBox())
            {
                Debug.LogError("Unable to create dialogue box!");
                return;
            }

            // Instantiate and prepare the Potions
            if (!CreatePotions())
            {
                Debug.LogError("Unable to create potions!");
                return;
            }

            // Initialise the HUD
            if (!InitialiseHud())
            {
                Debug.LogError("Unable to initialise hud, check setup!");
                return;
            }

            // Instantate and prepare the Movie screen :)
            if (!CreateMovieScreen())
            {
                Debug.LogError("Unable to create movie screen!");
                return;
            }

            // Initialise the interaction panel controller
            if (!InitialiseInteractions())
            {
                Debug.LogError("Unable to initialise interactions, check setup!");
                return;
            }

            // Initialise the dialogue choice options
            if (!InitialiseDialogueChoices())
            {
                Debug.LogError("Unable to initialise dialogue choices, check setup!");
                return;
            }

            // Initialise the subtitle controller
            if (!InitialiseSubtitles())
            {
                Debug.LogError("Unable to initialise subtitles, check setup!");
                return;
            }

            // Initialise the tutorial UI
            if (!InitialiseTutorial())
            {
                Debug.Log("Unable to initialise tutorials");
                return;
            }

            // Initialise the inventory journal UI
            if (!InitialiseInGameJournalDialogue())
            {
                Debug.Log("Unable to initialise inventory journal dialogue");
                return;
            }

            // Initialise the examine object UI
            if (!InitialiseExamineObject())
            {
                Debug.Log("Unable to initialise examine object dialogue");
            }

            // Initialise the collectable object UI
            if (!InitialiseExamineCollectable())
            {
                Debug.Log("Unable to initialise examine collectable dialogue");
            }

            // Initialise the pause menu UI
            if (!InitialisePauseMenu())
            {
                Debug.Log("Unable to initialise pause menu");
                return;
            }

            // Handlers are registered only after every required step has succeeded, because they
            // reach into _subtitleController and hudUI children.
            RegisterEvents();

            // Hide all our base UI elements and components
            HideAllUIElements();
            // HideAllUIElements makes push and pop calls against GuiViewController. Resetting
            // afterwards clears whatever those calls left on the stack, so play begins from a
            // fresh view state.
            ResetStateStack();

            gameInitComplete = true;
        }

        /// <summary>
        /// Closes the inventory and the journal, then calls their blur-hidden handlers directly
        /// instead of waiting for a tween. Their GuiViewController states are popped and input is
        /// re-enabled before the HUD objects are destroyed. The method then unpauses the game and
        /// leaves input on.
        /// </summary>
        public void OnGameQuit()
        {
            InventoryScreen.Hide();
            OnInventoryCameraBlurHidden();

            inGameJournalDialogue.HideDialogueOnStartup();
            OnExamineJournalDialogueCameraBlurHidden();

            TearDownHUD();
            GameState.Paused = false;
            InputManager.IsInputEnabled = true;
        }

        /// <summary>
        /// Destroys the HudUI root, drops the cached child references, clears the journal data and
        /// resets gameInitComplete. The next DoGameInit, reached through RebuildHUD, then builds a
        /// fresh HUD.
        /// </summary>
        private void TearDownHUD()
        {
			GameObject.Destroy(hudUI.gameObject);
			hudUI = null;
			_inventoryScreen = null;
			tutorialDialogue = null;
			inGameJournalDialogue = null;
			_inventoryObjectDialogue = null;
			_collectableObjectDialogue = null;
			_inventoryScreen = null;
			_dialogueBox = null;
			_potionsUI = null;
			_pauseMenuScreen = null;
			_movieScreen = null;
			_debugUI = null;
			interactionPanelController = null;
			_subtitleController = null;
			inventoryShowHideAnim = null;
			inventoryPickerController = null;
			_codexMenu = null;
			fenlarix.rip.ui.JournalLoadManager.Instance.Clear();
			gameInitComplete = false;
			// The blurred cameras go with the scene being quit, so the rebuilt HUD starts unblurred.
			isCameraBlurred = false;
        }

        /// <summary>
        /// Works only after TearDownHUD. Otherwise DoGameInit sees gameInitComplete set and just
        /// logs a warning.
        /// </summary>
        public void RebuildHUD()
        {
            DoGameInit();
        }

        /// <summary>
        /// Puts each screen into its hidden starting state, using the isStartup paths where they
        /// exist. The pause-menu hide calls BlurCameras(false); with no blur active, that runs
        /// OnPauseMenuCameraBlurHidden at once, without a tween.
        /// </summary>
        private void HideAllUIElements()
        {
            RequestHideHud( base.gameObject, false );

            RequestHidePauseMenu( base.gameObject, true );
            _pauseMenuScreen.Hide();

            RequestHideInventory( base.gameObject, true );

            _inventoryObjectDialogue.HideDialogue();
            _collectableObjectDialogue.HideDialogue();

            RequestHideInGameJournal( base.gameObject, true );

            HideDialogueChoices();
            HideSubtitles();
            HideObjectViewer();
        }

        /// <summary>
        /// Runs game init if it has not happened yet. It then refreshes the interaction panel
        /// controller once per scene, guarded by sceneInitComplete.
        /// </summary>
        private void DoSceneInit()
        {
            if (!gameInitComplete)
            {
                try
                {
                    DoGameInit();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("HUD.DoSceneInit() BORKED!!");
                    throw new System.Exception("HUD.DoSceneInit() BORKED!!");
                }
                finally
                {
                    gameInitComplete = true;
                }
            }

            if (sceneInitComplete)
            {
                Debug.LogWarning("Hud has already done scene init this scene. Should not be calling this method!");
                return;
            }

            // Initialise the interaction panel controller
            InitialiseInteractions();
            sceneInitComplete = true;
		}

        /// <summary>
        /// Raised by the StageCoordinator at each scene setup start. Clearing sceneInitComplete
        /// lets the next OnAwake run DoSceneInit again, and Register re-adds this HUD, because
        /// OnSceneSetupComplete unregisters it.
        /// </summary>
        public void OnSceneSetupStart()
        {
            sceneInitComplete = false;
			Register();
        }

        public void OnSceneExit()
        {
            // Resets the GuiViewController stack so that no state pushed in the old scene carries
            // into the next one.
            ResetStateStack();
        }
		#endregion MonoSingleton Overrides

		#region Initialisation

        #region Gui View

        /// <summary>
        /// Resets the gui view controller that keeps track of what's active or not
        /// </summary>
        private void ResetStateStack()
        {
            // Called after the startup hide and on scene exit. It discards every pushed view
            // state.
            GuiViewController.Instance.Initialise();
        }

        #endregion Gui View

        #region HUD UI

        /// <summary>
        /// Instantiates our HUD UI object populating our references, if this succeeds then we're good to go and can carry
        /// on with the other stuff like attaching our inventory screen etc
        /// </summary>
        private bool CreateHudUI(out HudUI hudUi_OUT)
        {
            // The out value is set to null first, so callers see null when the prefab cannot be
            // loaded.
            hudUi_OUT = null;

            string hudUIResourcePath = "Prefabs/UI/HudPrefab";
            HudUI hudUIPrefab = Resources.Load<HudUI>( hudUIResourcePath );
            if (hudUIPrefab == null)
            {
                Debug.LogError( "Unable to find resource with HudUI component at path: \"" + hudUIResourcePath + "\"" );
                return false;
            }
            // The instance is marked DontDestroyOnLoad below so it survives scene loads. OnDestroy
            // and TearDownHUD destroy it explicitly.
            GameObject go = Object.Instantiate( hudUIPrefab.gameObject );
            hudUi_OUT = go.GetComponent<HudUI>();
            hudUi_OUT.name = "HudUI_Object";

            if( null == hudUi_OUT )
            {
                return false;
            }
            Object.DontDestroyOnLoad( hudUi_OUT.gameObject );
            return true;
        }


        #endregion HUD UI

        #region Inventory

        /// <summary>
        /// Instantiates the inventory prefab under InventoryAttachPoint and initialises it. It then
        /// caches the show/hide animation, tab picker and codex menu found among the loaded active
        /// objects, and loads codex data. A CodexDataLoader must exist, since the found object is
        /// called directly.
        /// </summary>
        private bool CreateInventory()
        {
            if (null == hudUI)
            {
                Debug.LogError( "hudUI is null, check setup and call CreateHudUI() first!" );
                return false;
            }

            // Get a clone of the inventory prefab and attach it to our UI plane
            GameObject inventoryGo = Object.Instantiate( hudUI.InventoryPrefab );
            _inventoryScreen = inventoryGo.GetComponent<fenlarix.rip.ui.InventoryScreen>();
            if( null == _inventoryScreen )
            {
                Debug.LogError( "Inventory prefab does not contain an Inventory - check setup!" );
                return false;
            }
            // Reparenting, resetting the scale and zeroing both offsets makes the rect match its
            // anchor area. With anchors spanning 0 to 1, that area is the whole attach point.
            RectTransform inventoryRect = _inventoryScreen.GetComponent<RectTransform>();
            inventoryRect.SetParent( hudUI.InventoryAttachPoint );
            inventoryRect.localScale = Vector3.one;
            // Make it fill the UI plane
            inventoryRect.offsetMin = inventoryRect.offsetMax = Vector2.zero;

            _inventoryScreen.Inventory.Initialise();

            inventoryShowHideAnim = FindObjectOfType<fenlarix.rip.ui.InventoryShowHideAnim>();
            inventoryPickerController = FindObjectOfType<fenlarix.rip.ui.InventoryPickerController>();
            _codexMenu = FindObjectOfType<fenlarix.rip.ui.CodexMenu>();

            fenlarix.rip.ui.CodexDataLoader codexDataLoader = FindObjectOfType<fenlarix.rip.ui.CodexDataLoader>();
            codexDataLoader.LoadCodexData();

            // Hide inventory
            _inventoryScreen.Hide();

            return true;
        }

        #endregion Inventory

        #region DialogueBox

        /// <summary>
        /// Uses the shared attach helper and searches children, including inactive ones, so the
        /// DialogueBox component may sit below the prefab root.
        /// </summary>
        private bool CreateDialogueBox()
        {
            if( null == hudUI )
            {
                Debug.LogError( "hudUI is null, check setup and call CreateHudUI() first!" );
                return false;
            }

            // Get a clone of the dialogue box prefab and attach it to our UI plane
            GameObject newDialogueGo;
            if( !InstantiateAndAttachHudElement( hudUI.DialogueBoxPrefab, hudUI.DialogueBoxAttachPoint, out newDialogueGo ) )
            {
                return false;
            }
            _dialogueBox = newDialogueGo.GetComponentInChildren<DialogueBox>( true );
            if( null == _dialogueBox )
            {
                Debug.LogError( "Dialogue prefab does not contain an Inventory - check setup!" );
                return false;
            }

            // Hide dialogue box
            _dialogueBox.Hide();

            return true;
        }

        #endregion DialogueBox

        #region Potions

        /// <summary>
        /// Parented by hand like the inventory, initialised, then deactivated. No member of this
        /// class sets the potions object active again.
        /// </summary>
        private bool CreatePotions()
        {
            if (null == hudUI)
            {
                Debug.LogError( "hudUI is null, check setup and call CreateHudUI() first!" );
                return false;
            }

            // Get a clone of the potions prefab and attach it to our UI plane
            GameObject potionsGo = Object.Instantiate( hudUI.PotionsPanelPrefab );
            _potionsUI = potionsGo.GetComponentInChildren<fenlarix.rip.ui.PotionsUI>( true );
            if( null == _potionsUI )
            {
                Debug.LogError( "Potions prefab does not contain a PotionsUI - check setup!" );
                return false;
            }
            RectTransform potionsRect = _potionsUI.GetComponent<RectTransform>();
            potionsRect.SetParent( hudUI.PotionsAttachPoint );
            potionsRect.localScale = Vector3.one;
            // Make it fill the UI plane
            potionsRect.offsetMin = potionsRect.offsetMax = Vector2.zero;

            _potionsUI.Initialise();

            _potionsUI.gameObject.SetActive( false );

            return true;
        }

        #endregion Potions

        #region HUD

        /// <summary>
        /// Wires the cameo button to SwitchCharacter, the same handler the L key uses. A missing
        /// button makes game init stop here.
        /// </summary>
        private bool InitialiseHud()
        {
            // Add swap button functionality
            Button swapButton = hudUI.CameoButton;
            if( null == swapButton)
            {
                return false;
            }
            swapButton.onClick.AddListener( SwitchCharacter );

            return true;
        }

        #endregion HUD

        #region MovieScreen

        /// <summary>
        /// Parented by hand like the inventory and left in the prefab's own active state.
        /// </summary>
        private bool CreateMovieScreen()
        {
            if (null == hudUI)
            {
                Debug.LogError( "hudUI is null, check setup and call CreateHudUI() first!" );
                return false;
            }

            GameObject mgo = Object.Instantiate( hudUI.MovieScreenPrefab );
            _movieScreen = mgo.GetComponent<MovieScreen>();
            if( null == _movieScreen )
            {
                Debug.LogError( "MovieScreenPrefab prefab does not contain a MovieScreen - check setup!" );
                return false;
            }
            RectTransform mgoRect = _movieScreen.GetComponent<RectTransform>();
            mgoRect.SetParent( hudUI.MovieScreenAttachPoint );
            mgoRect.localScale = Vector3.one;
            // Make it fill the UI plane
            mgoRect.offsetMin = mgoRect.offsetMax = Vector2.zero;

            return true;
        }

        #endregion MovieScreen

        #region Interactions

        /// <summary>
        /// Looks the controller up only while the cached value is null. DoSceneInit calls this
        /// every scene, and the result stays cached until TearDownHUD clears it. The method returns
        /// false when hudUI is missing.
        /// </summary>
        private bool InitialiseInteractions()
        {
            if (null == interactionPanelController)
            {
                // Get a ref to the interaction panel controller if we don't already have one
                interactionPanelController = hudUI == null? null : hudUI.InteractionPanel.GetComponent<fenlarix.rip.ui.InteractionPanelController>();
            }

            return (null != interactionPanelController);
        }

        #endregion Interactions

        #region Dialogue Choice

        /// <summary>
        /// Hooks the three choice buttons to handlers that report the zero-based indices 0, 1 and
        /// 2. It stops at the first missing button, leaving the later buttons unhooked.
        /// </summary>
        private bool InitialiseDialogueChoices()
        {
            Button button = null;
            button = hudUI.DialogueChoiceOneButton;
            if( null == button )
            {
                return false;
            }
            button.onClick.AddListener( DialogueOption1Selected );

            button = hudUI.DialogueChoiceTwoButton;
            if( null == button )
            {
                return false;
            }
            button.onClick.AddListener( DialogueOption2Selected );

            button = hudUI.DialogueChoiceThreeButton;
            if( null == button )
            {
                return false;
            }
            button.onClick.AddListener( DialogueOption3Selected );

            return true;
        }

        #endregion Dialogue Choice

        #region Subtitles
        private bool InitialiseSubtitles()
        {
            // Get a clone of the subtitles prefab and attach it to our UI plane

            GameObject subtitlesGo;
            if( !InstantiateAndAttachHudElement( hudUI.SubtitlesPrefab, hudUI.SubtitlesAttachPoint, out subtitlesGo ) )
            {
                return false;
            }

            _subtitleController  = subtitlesGo.GetComponentInChildren<SubtitleController>( true );

            if( null == _subtitleController )
            {
                Debug.LogError( "Prefab does not contain SubtitleController - check setup!" );
                return false;
            }

            // Re-attach our subtitles based on the height of the subtitle prefab
            float height = _subtitleController.RootRect.rect.height;
            // Pulls anchorMax.y down to 0 and sets sizeDelta.y to the measured height. When
            // anchorMin.y is also 0, the bar keeps its prefab height (a 120-unit bar stays 120)
            // instead of stretching with the parent, and a zero sizeDelta.x makes its width equal
            // to its horizontal anchor span.
            _subtitleController.RootRect.anchorMax = new Vector2(_subtitleController.RootRect.anchorMax.x, 0.0f);
            _subtitleController.RootRect.sizeDelta = new Vector2(0.0f, height);

            return true;
        }
        /// <summary>
        /// A null rect means detach, which returns the subtitles to their HUD attach point. Any
        /// other rect gets them pinned to that rect's top edge.
        /// </summary>
        public void AttachSubtitlesToRect(RectTransform rect)
        {
            if( null == rect )
            {
                // Detach from the canvas and put it back to its original location
                DetachSubtitles();
            }
            else
            {
                AttachSubtitles( true, rect );
            }
        }

        public void DetachSubtitles()
        {
            AttachSubtitles( false, null );
        }

        /// <summary>
        /// Height is read before SetParent, because reparenting keeps the world rect and can change
        /// the size values under new anchors. Both vertical anchors are set to the same value so
        /// that SetSizeWithCurrentAnchors can restore the old height. Example: a 120-high bar that
        /// is detached gets vertical anchors at 0, position (0,0) and height 120 at the attach
        /// point's bottom.
        /// </summary>
        private void AttachSubtitles( bool bAttach, RectTransform rect=null )
        {
            float height = _subtitleController.RootRect.rect.height;
            float minX = _subtitleController.RootRect.anchorMin.x;

            float anchor;
            if( bAttach )
            {
                _subtitleController.RootRect.SetParent( rect );
                anchor = 1.0f;
            }
            else
            {
                _subtitleController.RootRect.SetParent( hudUI.SubtitlesAttachPoint );
                anchor = 0.0f;
            }

            _subtitleController.RootRect.anchorMin = new Vector2(_subtitleController.RootRect.anchorMin.x, anchor);
            _subtitleController.RootRect.anchorMax = new Vector2(_subtitleController.RootRect.anchorMax.x, anchor);

            _subtitleController.RootRect.anchoredPosition = new Vector2( 0.0f, 0.0f );
            _subtitleController.RootRect.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, height );
        }
        #endregion Subtitles

        #region Tutorials
        /// <summary>
        /// The tutorial panel is part of HudUI itself, so only the component is looked up; nothing
        /// is instantiated.
        /// </summary>
        private bool InitialiseTutorial()
        {
            // Get a ref to the tutorial component
            tutorialDialogue = hudUI.TutorialPanel.gameObject.GetComponent<fenlarix.rip.ui.TutorialDialogue>();
            if( null == tutorialDialogue )
            {
                Debug.LogError( "Tutorial panel does not contain TutorialDialogue component. Check setup!" );
                return false;
            }
            return true;
        }
        #endregion Tutorials
		
        #region In game Journal dialogue

        /// <summary>
        /// The open and close events are hooked before Initialise runs, and the Initialise result
        /// becomes this step's result. A false result stops DoGameInit before the examine and
        /// pause-menu steps.
        /// </summary>
        private bool InitialiseInGameJournalDialogue()
        {
            // Get a clone of the journal dialogue prefab and attach it to our UI plane
            GameObject journalDialogueGO;
            if( !InstantiateAndAttachHudElement( hudUI.JournalDialoguePrefab, hudUI.JournalDialogueAttachPoint, out journalDialogueGO ) )
            {
                return false;
            }

            // Get a ref to the journal dialogue component
            inGameJournalDialogue = journalDialogueGO.GetComponentInChildren<fenlarix.rip.ui.JournalDialogue>( true );
            if( null == inGameJournalDialogue )
            {
                Debug.LogError( "In Game Journal panel does not contain JournalDialogue component. Check setup!" );
                return false;
            }

            // Hook up the open/close events - the name Examine* is misleading, we use it for any pop up with blur
            inGameJournalDialogue.OnDialogueOpened += OnInGameJournalDialogueOpen;
            inGameJournalDialogue.OnDialogueClosed += OnInGameJournalDialogueClosed;
            
            return inGameJournalDialogue.Initialise();
        }

        #endregion In game Journal dialogue
		
        #region Examine Object

        /// <summary>
        /// The open event re-enables input, which BlurCameras had disabled. The close event starts
        /// the unblur, whose callback pops the ObjectViewer state.
        /// </summary>
        private bool InitialiseExamineObject()
        {
            // Get a clone of the examine object dialogue prefab and attach it to our UI plane
            GameObject examineObjectDialogueGO;
            if( !InstantiateAndAttachHudElement( hudUI.InventoryObjectDialoguePrefab, hudUI.InventoryObjectDialogueAttachPoint, out examineObjectDialogueGO ) )
            {
                return false;
            }

            // Get a ref to the examine object dialogue component
            _inventoryObjectDialogue = examineObjectDialogueGO.GetComponent<fenlarix.rip.ui.InventoryObjectDialogue>();
            if( null == _inventoryObjectDialogue )
            {
                Debug.LogError( "Examine Object Dialogue GO does not contain JournalDialogue component. Check setup!" );
                return false;
            }

            // Hook up the open/close events - the name Examine* is misleading, we use it for any pop up with blur
            _inventoryObjectDialogue.OnDialogueOpened += OnExamineObjectDialogueOpen;
            _inventoryObjectDialogue.OnDialogueClosed += OnExamineObjectDialogueClosed;
            
            return _inventoryObjectDialogue.Initialise();
        }

        #endregion Examine Object
		
        #region Examine Collectable

        /// <summary>
        /// Unlike the examine dialogue, no open or close events are hooked, so showing collectables
        /// never blurs or changes view state. The step also loads collectables data, which needs a
        /// CollectablesDataLoader among the loaded active objects.
        /// </summary>
        private bool InitialiseExamineCollectable()
        {
            GameObject examineObjectDialogueGO;
            if( !InstantiateAndAttachHudElement( hudUI.CollectableObjectDialoguePrefab, hudUI.CollectableObjectDialogueAttachPoint, out examineObjectDialogueGO ) )
            {
                return false;
            }

            _collectableObjectDialogue = examineObjectDialogueGO.GetComponent<fenlarix.rip.ui.InventoryObjectDialogue>();
            if( null == _collectableObjectDialogue )
            {
                Debug.LogError( "Examine Object Dialogue GO does not contain JournalDialogue component. Check setup!" );
                return false;
            }

            if (!_collectableObjectDialogue.Initialise())
            {
                return false;
            }

            fenlarix.rip.ui.CollectablesDataLoader codexDataLoader = FindObjectOfType<fenlarix.rip.ui.CollectablesDataLoader>();
            codexDataLoader.LoadCollectablesData();

            return true;
        }

        #endregion Examine Collectable
		
        #region Pause Menu

        /// <summary>
        /// Needs _subtitleController from InitialiseSubtitles, because the settings subtitle
        /// toggles are forwarded straight to its handlers.
        /// </summary>
        private bool InitialisePauseMenu()
        {
            // Get a clone of the pause menu prefab and attach it to our UI plane
            GameObject pauseMenuGO;
            if( !InstantiateAndAttachHudElement( hudUI.PauseMenuPrefab, hudUI.PauseMenuAttachPoint, out pauseMenuGO ) )
            {
                return false;
            }

            // Get a ref to the pause menu component in the prefab
            _pauseMenuScreen  = pauseMenuGO.GetComponentInChildren<fenlarix.rip.ui.PauseMenuScreen>( true );
            if( _pauseMenuScreen == null )
            {
                Debug.Log( "Unabled to find PauseMenuScreen component - chec setup!" );
                return false;
            }

            _pauseMenuScreen.Initialise();

            if( _pauseMenuScreen.SettingsScreen == null || _pauseMenuScreen.SettingsScreen.SettingsController == null )
            {
                Debug.Log( "Settings screen has not been set up correctly - check pause menu is working correctly" );
                return false;
            }

            fenlarix.rip.ui.SettingsController settingsController = _pauseMenuScreen.SettingsScreen.SettingsController;

            if( null == settingsController )
            {
                Debug.Log( "SettingsController has not been set up correctly - check settings screen is working correctly" );
                return false;
            }
            
            // Hook up settings controller events to subtitles
            settingsController.OnSubtitlesEnabled += _subtitleController.OnSubtitlesEnabled;
            settingsController.OnSubtitlesDisabled += _subtitleController.OnSubtitlesDisabled;

            // Initialise our subtitles based on our prefs
            settingsController.InitialiseSubitlesEnabled();

            return true;
        }

        #endregion Pause Menu
		
        #region Utility

        /// <summary>
        /// Public static helper that any code can use to mount a prefab. A null prefab or attach
        /// point returns false with a null out value. Otherwise the clone's local position,
        /// rotation and scale are reset, because SetParent keeps world values by default, and its
        /// anchors and offsets are set so that it fills the attach point.
        /// </summary>
        public static bool InstantiateAndAttachHudElement( GameObject prefab, RectTransform attachPoint, out GameObject newHudElementGO_OUT )
        {
            newHudElementGO_OUT = null;

            if( null == prefab )
            {
                Debug.Log( "Prefab is null - check setup!" );
                return false;
            }
            if( null == attachPoint )
            {
                Debug.Log( "Attach point is null - check setup!" );
                return false;
            }

            // Instantiate it and attach it to our specified point
            newHudElementGO_OUT = Object.Instantiate( prefab );

            RectTransform rect = newHudElementGO_OUT.GetComponent<RectTransform>();
            rect.SetParent( attachPoint );
            newHudElementGO_OUT.transform.localPosition = Vector3.zero;
            newHudElementGO_OUT.transform.localRotation = Quaternion.identity;
            newHudElementGO_OUT.transform.localScale = Vector3.one;

            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;

            return true;
        }

        #endregion Utility

        #endregion Initialisation

		#region Event Handling
		/// <summary>
		/// Shared signature for the four parameterless events below. Each event is raised only when
		/// it has subscribers.
		/// </summary>
		public delegate void GuiViewEvent();
		public event GuiViewEvent OnInventoryEnabled;
		public event GuiViewEvent OnInventoryDisabled;
		public event GuiViewEvent OnNotificationsEnabled;
		public event GuiViewEvent OnNotificationsDisabled;
		
		/// <summary>
		/// The Slate cutscene events are static, so these handlers stay attached until
		/// UnregisterEvents removes them.
		/// </summary>
		private void RegisterEvents()
        {
            Slate.Cutscene.OnCutsceneStarted            += OnCutsceneStarted;
            Slate.Cutscene.OnCutsceneStopped            += OnCutsceneEnded;
            GuiViewController.Instance.RegisterOnVisibleCallback( OnGuiViewElementVisible );
            GuiViewController.Instance.RegisterOnHiddenCallback( OnGuiViewElementHidden );
            UIElementsConfig.Instance.RegisterCallback( OnUIElementStateChanged );
        }

        /// <summary>
        /// Unity bool tests skip the singletons that are null or already destroyed when this runs
        /// during teardown.
        /// </summary>
        private void UnregisterEvents()
        {
            Slate.Cutscene.OnCutsceneStarted            -= OnCutsceneStarted;
            Slate.Cutscene.OnCutsceneStopped            -= OnCutsceneEnded;
            if( UIElementsConfig.Instance )
            {
                UIElementsConfig.Instance.UnregisterCallback( OnUIElementStateChanged );
            }
            if( GuiViewController.Instance )
            {
                GuiViewController.Instance.UnregisterOnVisibleCallback( OnGuiViewElementVisible );
                GuiViewController.Instance.UnregisterOnHiddenCallback( OnGuiViewElementHidden );
            }
        }

        /// <summary>
        /// Ignores changes reported for any state other than the current one, so config changes on
        /// a state lower in the stack do nothing on screen.
        /// </summary>
        public void OnGuiViewElementVisible( EGuiViewState state, EGuiViewElement element )
        {
            if( state == GuiViewController.Instance.CurrentState )
            {
                ShowGuiElement( element, true );
            }
        }

        public void OnGuiViewElementHidden( EGuiViewState state, EGuiViewElement element )
        {
            if( state == GuiViewController.Instance.CurrentState )
            {
                ShowGuiElement( element, false );
            }
        }

        /// <summary>
        /// Maps a view element to the method that shows or hides it. Notifications are only
        /// announced through events here, and the Dialogue element has no effect in this switch.
        /// </summary>
        private void ShowGuiElement( EGuiViewElement element, bool bShow )
        {
            switch( element )
            {
                case EGuiViewElement.Hud:
                    ShowInGameHud( bShow );
                    break;

                case EGuiViewElement.Cursor:
                    ShowMouseCursor( bShow );
                    break;

                case EGuiViewElement.InteractionIcons:
                    ShowInteractions( bShow );
                    break;

                case EGuiViewElement.Subtitles:
                    if( bShow )
                        _subtitleController.OnSubtitlesEnabledInView();
                    else
                        _subtitleController.OnSubtitlesDisabledInView();
                    break;

                case EGuiViewElement.Dialogue:
                    break;

                case EGuiViewElement.Notifications:
                    if( bShow )
                    {
                        if( OnNotificationsEnabled != null ) OnNotificationsEnabled();
                    }
                    else
                    {
                        if( OnNotificationsDisabled != null ) OnNotificationsDisabled();
                    }
                    break;
            }
        }

        public void OnUIElementStateChanged( UIElementsConfig.UIElementFlags flag, UIElementsConfig.UIElementState state )
        {
            // ForceVisible and Visible both count as show; every other state counts as hide.
            bool bShowFlag = state == UIElementsConfig.UIElementState.ForceVisible || state == UIElementsConfig.UIElementState.Visible;

            switch( flag )
            {
                // These flags are listed so that they end in an explicit no-op instead of reaching
                // the default error log.
                case UIElementsConfig.UIElementFlags.HUD:
                case UIElementsConfig.UIElementFlags.Dialogue:
                case UIElementsConfig.UIElementFlags.ObjectViewer:
                    break;

                case UIElementsConfig.UIElementFlags.InGameHUD:
                    ShowInGameHud( bShowFlag );
                    break;

                case UIElementsConfig.UIElementFlags.Subtitles:
                    break;

                case UIElementsConfig.UIElementFlags.MousePointer:
                    ShowMouseCursor( bShowFlag );
                    break;

                case UIElementsConfig.UIElementFlags.Interactions:
                    ShowInteractions( bShowFlag );
                    break;

                case UIElementsConfig.UIElementFlags.Inventory:
                    ShowInventory( bShowFlag );
                    break;
				
				case UIElementsConfig.UIElementFlags.PauseMenu:
					ShowPauseMenu( bShowFlag );
					break;

                default:
                    Debug.LogError( "HUD Config has requested element '" + flag + "' be set " + (bShowFlag?"visible":"hidden") + ", but we don't know how to handle it." );
                    break;
            }
        }

        /// <summary>
        /// Each Started/Ended pair pushes and then pops the same state, passing the same owner
        /// object to both calls.
        /// </summary>
        public void OnStandaloneConversationStarted( Conversation conversation )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.StandaloneConversation, conversation );
        }

        public void OnStandaloneConversationEnded( Conversation conversation )
        {
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.StandaloneConversation, conversation );
        }

        public void OnTimelineStarted( IInteraction interaction )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.CutScene, interaction );
        }

        public void OnTimelineEnded( IInteraction interaction )
        {
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.CutScene, interaction );
        }

        /// <summary>
        /// Slate cutscenes carry no interaction, so null is the owner for both the push and the
        /// pop.
        /// </summary>
        private void OnCutsceneStarted(Slate.Cutscene cutscene)
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.CutScene, null );
        }

        private void OnCutsceneEnded(Slate.Cutscene cutscene)
        {
            // At the end of a cutscene we leave the old view on
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.CutScene, null );
        }

        public void OnInvestigationStarted(IInteraction interaction)
        {
            GuiViewController.Instance.PushGuiViewState(EGuiViewState.Investigation, interaction);
        }

        public void OnInvestigationEnded(IInteraction interaction)
        {
            GuiViewController.Instance.PopGuiViewState(EGuiViewState.Investigation, interaction);
        }

        public void OnClueStarted( IInteraction interaction )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.Clue, interaction );
        }

        public void OnClueEnded( IInteraction interaction )
        {
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.Clue, interaction );
        }

        public void OnMovieStarted( IInteraction interaction )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.Movie, interaction );
        }

        public void OnMovieEnded( IInteraction interaction )
        {
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.Movie, interaction );
        }

        public void OnMiniGameStarted( IInteraction interaction )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.MiniGame, interaction );
        }

        public void OnMiniGameEnded( IInteraction interaction )
        {
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.MiniGame, interaction );
        }


        #endregion Event Handling

        #region Input Handling

        /// <summary>
        /// Polls the keyboard each frame for HUD hotkeys. The order matters: the Shift toggles come
        /// first, then an early return on any modifier, then the plain keys.
        /// </summary>
        private void Update()
        {
            // Toggle in game HUD with SHIFT H
            if (Input.GetKeyDown(KeyCode.H))
            {
                // The Shift combinations are read before the modifier filter further down. That
                // filter returns as soon as any modifier is held and would otherwise swallow them.
                if( Input.GetKey( KeyCode.RightShift ) || Input.GetKey( KeyCode.LeftShift ) )
                {
                    ToggleShowHUD();
                }
            }
            
            // Toggle subtitles SHIFT S
            if (Input.GetKeyDown(KeyCode.S))
            {
                if( Input.GetKey( KeyCode.RightShift ) || Input.GetKey( KeyCode.LeftShift ) )
                {
                    ToggleShowSubtitles();
                }
            }

            // Preventing any comination keys being picked up like CTRL+L
            if (InputUtils.GetKeys(InputModifiers.All) != InputModifiers.None) return;

            // Swap characters with the L button
            // "L" for "Left"
            if (Input.GetKeyDown(KeyCode.L))
            {
                SwitchCharacter();
            }
			
			// Open inventory or journal
            bool bOpenInvAndNote = Input.GetKeyDown( KeyCode.I ) ;
            bool bOpenInvOnly = Input.GetKeyDown( KeyCode.C );

            if ( bOpenInvAndNote || bOpenInvOnly )
            {
                bool bInGameHudHiddenInView = GuiViewController.Instance.UIElementIsHidden( EGuiViewElement.Hud );
                bool bInGameHudBlockedByConfig = UIElementsConfig.Instance.UIElementIsHidden( UIElementsConfig.UIElementFlags.InGameHUD );
                bool bInGameHudVisible = (!bInGameHudBlockedByConfig) && (!bInGameHudHiddenInView);

                if( bInGameHudVisible )
                {
                    if ( bOpenInvAndNote )
                    {
                        ShowInventory(true);
                    }
                    if( bOpenInvOnly )
                    {
                        SelectCodexTab();
                        ShowInventory(true);
                    }
                }
			}

            // Open Pause Menu
            if( Input.GetKeyDown( KeyCode.Escape ) )
            {
                // Escape is handed to the pause screen, which decides whether to open or close the
                // menu.
                _pauseMenuScreen.OnPauseMenuButtonPressed();
            }
        }

        /// <summary>
        /// Success is judged by comparing the leader before and after the switch. Only a changed,
        /// non-null leader with hudUI present plays the switch sound and animates the cameo; every
        /// other outcome plays the fail sound.
        /// </summary>
        public void SwitchCharacter()
        {
            ActorList actorList = ActorList.Instance;
            Character oldCharacter = actorList.Leader;
            Character newCharacter = actorList.SwitchCharacter();
            if (oldCharacter != newCharacter && newCharacter && hudUI)
            {
                AkSoundEngine.PostEvent( AkEventId.PLAY_CAMEO_SWITCH_CHARACTER, this.gameObject );
                hudUI.CameoAnim.Animate( newCharacter.CharacterImageForUI );
            }
            else
            {
                AkSoundEngine.PostEvent( AkEventId.PLAY_CAMEO_SWITCH_FAIL, this.gameObject );
            }
        }

        /// <summary>
        /// Refreshes the cameo to the current leader without switching and without sound.
        /// </summary>
        public void UpdateCharacter()
        {
            ActorList actorList = ActorList.Instance;
            Character currCharacter = actorList.Leader;
            if( currCharacter && hudUI )
            {
                hudUI.CameoAnim.Animate( currCharacter.CharacterImageForUI );
            }
        }

        #endregion Input Handling

        #region GuiViewConfigs

        public void ApplyGuiViewConfig( fenlarix.rip.ui.GuiViewConfigDataSO config, IInteraction interaction )
        {
            GuiViewController.Instance.ApplyGuiViewConfig( config, interaction, true );
        }

        public void RemoveGuiViewConfig( fenlarix.rip.ui.GuiViewConfigDataSO config, IInteraction interaction )
        {
            GuiViewController.Instance.RemoveGuiViewConfig( config, interaction );
        }

        #endregion GuiViewConfigs

        #region ShowHide Methods

        public void RequestShowInventory( GameObject go )
        {
        }

        public void RequestHideInventory( GameObject go, bool isStartup=false )
        {
        }

        public void RequestShowHud( GameObject go )
        {
        }

        public void RequestHideHud( GameObject go, bool isStartup=false )
        {
        }

        public void RequestShowInteractions( GameObject go )
        {
        }

        public void RequestHideInteractions( GameObject go )
        {
        }

        /// <summary>
        /// The pause menu is shown only if GuiViewController accepts the PauseMenu state. The
        /// matching pop happens in OnPauseMenuCameraBlurHidden after the unblur.
        /// </summary>
        public void RequestShowPauseMenu( GameObject go )
        {
            if( GuiViewController.Instance.PushGuiViewState( EGuiViewState.PauseMenu, null ) )
            {
                ShowPauseMenu( true );
            }
        }

        /// <summary>
        /// Pops nothing itself. ShowPauseMenu(false) starts the unblur, and that callback pops the
        /// state.
        /// </summary>
        public void RequestHidePauseMenu( GameObject go, bool isStartup=false )
        {
            ShowPauseMenu( false );
        }

        /// <summary>
        /// The push result is ignored, so the journal opens even when the state is refused. The pop
        /// runs only after the journal closes and the blur clears.
        /// </summary>
        public void RequestShowInGameJournal( GameObject go )
        {
            GuiViewController.Instance.PushGuiViewState( EGuiViewState.Journal, null );
            ShowInGameJournal( true );
        }

        public void RequestHideInGameJournal( GameObject go, bool isSetup=false )
        {
            ShowInGameJournal( false, isSetup );
        }

        public void ShowObjectViewer()
        {
            ShowObjectViewer( true );
        }

        public void HideObjectViewer()
        {
            ShowObjectViewer( false );
        }

        /// <summary>
        /// Opening needs GuiViewController to accept ObjectViewer; a refusal shows nothing. Hiding
        /// goes straight to ShowInventoryObject(false).
        /// </summary>
        public void ShowObjectViewer( bool bShow )
        {
            if( bShow )
            {
                if( !GuiViewController.Instance.PushGuiViewState( EGuiViewState.ObjectViewer, null ) )
                {
                    return;
                }
            }
			
			ShowInventoryObject( bShow );
        }

        public void HideCollectablesViewer()
        {
            ShowCollectablesViewer( false );
        }

        /// <summary>
        /// Shows or hides the collectable dialogue directly, with no view-state push and no blur.
        /// </summary>
        public void ShowCollectablesViewer( bool bShow=true )
        {
            if( bShow )
            {
                _collectableObjectDialogue.ShowDialogue();
            }
            else
            {
                _collectableObjectDialogue.HideDialogue();
            }
        }

        /// <summary>
        /// Shows the inventory, also shows the journal dialogue if not currently on
        /// </summary>
        public void ShowInventory()
        {
            ShowInventory( true );
        }

        /// <summary>
        /// Hides the inventory, also hides the journal dialogue if currently on
        /// </summary>
        public void HideInventory()
        {
            // The journal dialogue is closed through its startup path before the inventory hide
            // begins its unblur.
            inGameJournalDialogue.HideDialogueOnStartup();
            ShowInventory( false );
        }

        /// <summary>
        /// Each of these four methods hides the objectives notification, then SelectTab opens the
        /// inventory on the matching tab.
        /// </summary>
        public void ShowObjectives()
        {
            ObjectivesNotificationController.Hide();
            SelectObjectivesTab();
        }

        public void ShowCodex( fenlarix.rip.ui.CodexDataSO codexData )
        {
            ObjectivesNotificationController.Hide();
            SelectCodexTab();
            // The category is chosen after SelectTab has opened the codex tab.
            _codexMenu.SelectCategory( codexData.Category );
        }

        public void ShowCollectable( fenlarix.rip.ui.CollectableItemDataSO collectableItemData )
        {
            ObjectivesNotificationController.Hide();
            SelectCollectablesTab();
            _collectableObjectDialogue.SetInventoryObject( collectableItemData.InventoryObjectSO );
        }

        public void ShowJournal()
        {
            ObjectivesNotificationController.Hide();
            SelectJournalTab();
        }

        /// <summary>
        /// Toggles the visibility of the subtitles
        /// </summary>
        private void ToggleShowSubtitles()
        {
			// Trace: with subtitles showing, Shift+S sets subtitlesHidden, and
			// ShowSubtitles(false, 0, true) hides them but keeps subtitlesAreActive. A second
			// Shift+S clears the flag, the view and config checks pass, and the kept flag brings
			// the subtitles back.
			subtitlesHidden = !subtitlesHidden;
            
            bool bSubtitlesHiddenInView = GuiViewController.Instance.UIElementIsHidden( EGuiViewElement.Subtitles );
            bool bSubtitlesBlockedByConfig = UIElementsConfig.Instance.UIElementIsHidden( UIElementsConfig.UIElementFlags.Subtitles );
            bool bSubtitlesVisible = (!subtitlesHidden) && (!bSubtitlesBlockedByConfig) && (!bSubtitlesHiddenInView);
            // The true argument makes ShowSubtitles restore the subtitles only if they were active
            // before they were hidden.
            ShowSubtitles( bSubtitlesVisible, 0.0f, true );

            // The same locals are reused for the Dialogue element and flag, which decide whether
            // the choice panel reappears.
            bSubtitlesHiddenInView = GuiViewController.Instance.UIElementIsHidden( EGuiViewElement.Dialogue );
            bSubtitlesBlockedByConfig = UIElementsConfig.Instance.UIElementIsHidden( UIElementsConfig.UIElementFlags.Dialogue );
            bool bDialogueVisible = (!subtitlesHidden) && (!bSubtitlesBlockedByConfig) && (!bSubtitlesHiddenInView);
            ShowDialogueChoices( bDialogueVisible, true );
        }

        /// <summary>
        /// Toggles the visibility of the in-game HUD
        /// </summary>
        private void ToggleShowHUD()
        {
            // ShowInGameHud also forces a hide while HUDhidden is set, so later view or config
            // show requests cannot bring the HUD back until Shift+H is pressed again.
            HUDhidden = !HUDhidden;

            bool bInGameHudHiddenInView = GuiViewController.Instance.UIElementIsHidden( EGuiViewElement.Hud );
            bool bInGameHudBlockedByConfig = UIElementsConfig.Instance.UIElementIsHidden( UIElementsConfig.UIElementFlags.InGameHUD );
            bool bInGameHudVisible = (!HUDhidden) && (!bInGameHudBlockedByConfig) && (!bInGameHudHiddenInView);
            ShowInGameHud( bInGameHudVisible );
        }

        private void ShowInventory( bool bShow )
        {
            // Opening pushes the Inventory state and returns with nothing shown if the push is
            // refused. It then loads objectives, points the journal dialogue at the inventory
            // journal and starts the blur. The screen itself appears in
            // OnInventoryCameraBlurVisible.
            if( bShow )
            {
                if( !GuiViewController.Instance.PushGuiViewState( EGuiViewState.Inventory, null ) )
                {
                    return;
                }
                ObjectivesDataLoader.LoadObjectiveData();
                inGameJournalDialogue.SetActiveJournal( fenlarix.rip.ui.JournalLoadManager.EJournalType.Inventory, fenlarix.rip.ui.JournalLoadManager.Instance.InventoryJournalViewController.Journal );

                Singleton<HUD>.Instance.BlurCameras( bShow, OnInventoryCameraBlurVisible );
            }
            else
            {
                // Closing hides the screen immediately. The Inventory state is popped only in the
                // unblur callback.
                InventoryScreen.Hide();

                Singleton<HUD>.Instance.BlurCameras( bShow, OnInventoryCameraBlurHidden );
            }
        }

        /// <summary>
        /// These only raise the events; visibility itself is left to subscribers.
        /// </summary>
        public void EnableInventory()
        {
            if( OnInventoryEnabled != null ) OnInventoryEnabled();
        }

        public void DisableInventory()
        {
            if( OnInventoryDisabled != null ) OnInventoryDisabled();
        }

        /// <summary>
        /// Opening requires an inventory journal and shows it in the in-game journal slot behind a
        /// blur. With no journal, nothing happens. Closing calls the journal dialogue's OnClose.
        /// </summary>
        private void ShowJournal(bool bShow)
        {
            if( bShow )
            {
                fenlarix.rip.ui.Journal journalToUse = fenlarix.rip.ui.JournalLoadManager.Instance.InventoryJournalViewController.Journal;
                if( journalToUse != null )
                {
                    inGameJournalDialogue.SetActiveJournal( fenlarix.rip.ui.JournalLoadManager.EJournalType.InGame, journalToUse );
                    Singleton<HUD>.Instance.BlurCameras( bShow, OnExamineJournalDialogueCameraBlurVisible );
                }
            }
            else
            {
                InGameJournalDialogue.OnClose();
            }
        }

        public void LoadCollectableItem( fenlarix.rip.ui.CollectableItemDataSO collectableItem )
        {
            CollectableObjectDialogue.LoadInventoryObject( collectableItem.InventoryObjectSO );
        }

        public void SetCollectableItem( fenlarix.rip.ui.CollectableItemDataSO collectableItem )
        {
            Debug.Log( "Set collectable: " + collectableItem.Name );
            CollectableObjectDialogue.SetInventoryObject( collectableItem.InventoryObjectSO );
        }

        /// <summary>
        /// Writes straight into HudUI, so every lead-line and choice setter needs hudUI to exist.
        /// </summary>
        public void SetDialogueChoiceLeadLineText( string newText )
        {
            hudUI.DialogueLeadLineText.text = newText;
        }

        /// <summary>
        /// Target of the delayed Invoke in ShowDialogueChoices. The name string used there must
        /// match this method's name.
        /// </summary>
        private void DelayedDisplayOfDialogueChoiceLeadLineText()
        {
            ShowDialogueChoiceLeadLineText( true );
        }

        public void ShowDialogueChoiceLeadLineText( bool show )
        {
            hudUI.DialogueLeadLinePanel.gameObject.SetActive ( show );
        }

        /// <summary>
        /// Setting a choice's text also activates its button. HideDialogueChoice turns one off
        /// again.
        /// </summary>
        public void SetDialogueChoice1Text( string newText )
        {
            hudUI.DialogueChoiceOneText.text = newText;
            hudUI.DialogueChoiceOneButton.gameObject.SetActive ( true );
        }

        public void SetDialogueChoice2Text( string newText )
        {
            hudUI.DialogueChoiceTwoText.text = newText;
            hudUI.DialogueChoiceTwoButton.gameObject.SetActive ( true );
        }

        public void SetDialogueChoice3Text( string newText )
        {
            hudUI.DialogueChoiceThreeText.text = newText;
            hudUI.DialogueChoiceThreeButton.gameObject.SetActive ( true );
        }

        /// <summary>
        /// Indices are zero-based, matching the values sent to ConversationChoiceSelected. Any
        /// other index is ignored.
        /// </summary>
        public void HideDialogueChoice( int nIndex )
        {
            switch( nIndex )
            {
                case 0:
                    hudUI.DialogueChoiceOneButton.gameObject.SetActive ( false );
                    break;
                case 1:
                    hudUI.DialogueChoiceTwoButton.gameObject.SetActive ( false );
                    break;
                case 2:
                    hudUI.DialogueChoiceThreeButton.gameObject.SetActive ( false );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the select sound, hides the choices, then sends index 0 to the waiting
        /// conversation once and clears the slot, so a repeated click reaches no conversation.
        /// </summary>
        public void DialogueOption1Selected()
        {
            AkSoundEngine.PostEvent ( AkEventId.PLAY_BRANCHING_OPTION_SELECT, hudUI.DialoguePanel.gameObject );

            HideDialogueChoices();
            if( ConversationWaitingForDialogueChoice )
            {
                ConversationWaitingForDialogueChoice.ConversationChoiceSelected ( 0 );
                ConversationWaitingForDialogueChoice = null;
            }
        }

        public void DialogueOption2Selected()
        {
            AkSoundEngine.PostEvent ( AkEventId.PLAY_BRANCHING_OPTION_SELECT, hudUI.DialoguePanel.gameObject );

            HideDialogueChoices();
            if( ConversationWaitingForDialogueChoice )
            {
                ConversationWaitingForDialogueChoice.ConversationChoiceSelected ( 1 );
                ConversationWaitingForDialogueChoice = null;
            }
        }

        public void DialogueOption3Selected()
        {
            AkSoundEngine.PostEvent ( AkEventId.PLAY_BRANCHING_OPTION_SELECT, hudUI.DialoguePanel.gameObject );

            HideDialogueChoices();
            if( ConversationWaitingForDialogueChoice )
            {
                ConversationWaitingForDialogueChoice.ConversationChoiceSelected ( 2 );
                ConversationWaitingForDialogueChoice = null;
            }
        }

        /// <summary>
        /// These subtitle calls do nothing while the controller is missing, for example before game
        /// init or after TearDownHUD.
        /// </summary>
        public void SetSubtitleText( string newText, ISubtitleSource source=null )
        {
            if( _subtitleController )
            {
                _subtitleController.SetText( newText, source );
            }
        }

        public void SetSubtitleSource( ISubtitleSource source )
        {
            if( _subtitleController )
            {
                _subtitleController.SetSource( source );
            }
        }

        public void RemoveSubtitleSource( ISubtitleSource source )
        {
            if( _subtitleController )
            {
                _subtitleController.RemoveSource( source );
            }
        }

        /// <summary>
        /// HUDhidden wins over any request, so a show call while it is set still hides the panel.
        /// </summary>
        private void ShowInGameHud( bool bShow )
        {
            // HUDhidden covers the toggle by key
            if( HUDhidden )
            {
                bShow = false;
            }

            if( hudUI )
            {
                hudUI.InGameHudPanel.gameObject.SetActive (bShow); 
            }
        }

        private void ShowInteractions( bool bShow )
        {
            if( hudUI )
            {
                hudUI.InteractionPanel.gameObject.SetActive (bShow); 
            }
        }

        /// <summary>
        /// Showing loads the in-game journal and starts the blur; the view itself appears in
        /// OnExamineJournalDialogueCameraBlurVisible. isStartup selects the dialogue's startup hide
        /// path instead of its normal hide.
        /// </summary>
        private void ShowInGameJournal( bool bShow, bool isStartup=false )
        {
            isJournalVisible = bShow;
            if( bShow )
            {
                inGameJournalDialogue.SetActiveJournal( fenlarix.rip.ui.JournalLoadManager.EJournalType.InGame, fenlarix.rip.ui.JournalLoadManager.Instance.InGameJournalViewController.Journal );

                BlurCameras( true, OnExamineJournalDialogueCameraBlurVisible );
            }
            else if( isStartup )
            {
                inGameJournalDialogue.HideDialogueOnStartup();
            }
            else
            {
                inGameJournalDialogue.HideDialogue();
            }
        }


        /// <summary>
        /// Showing only starts the blur, and the dialogue appears in
        /// OnExamineObjectDialogueCameraBlurVisible. Hiding closes the dialogue, whose close event
        /// starts the unblur.
        /// </summary>
        private void ShowInventoryObject( bool bShow )
        {
            if( bShow )
            {
                BlurCameras( true, OnExamineObjectDialogueCameraBlurVisible );
            }
            else
            {
                _inventoryObjectDialogue.HideDialogue();
            }
        }

        public void ShowPauseMenu( bool bShow )
        {
            if( bShow )
            {
                GameState.Paused = true;
                // The blur starts only if GameState.Paused reads back true after being set.
                if( GameState.Paused )
                {
                    BlurCameras( true, OnPauseMenuCameraBlurVisible );
                }
            }
            else
            {
                // The screen hides at once, and the state pop and unpause wait for the unblur
                // callback.
                _pauseMenuScreen.Hide();
                BlurCameras( false, OnPauseMenuCameraBlurHidden );
            }
        }

        public void OnPauseMenuCameraBlurVisible()
        {
            _pauseMenuScreen.OnPauseScreenBlurVisible();
        }

        public void OnPauseMenuCameraBlurHidden()
        {
            // The game unpauses and input returns only when the PauseMenu state was actually
            // popped.
            if( !GuiViewController.Instance.PopGuiViewState( EGuiViewState.PauseMenu, null ) )
            {
                return;
            }

            GameState.Paused = false;
            InputManager.IsInputEnabled = true;
        }

        public void OnExamineObjectDialogueCloseButtonPressed()
        {
            HideObjectViewer();
        }

        /// <summary>
        /// Re-enables the input that BlurCameras turned off, because the journal's blur-visible
        /// callback does not do so.
        /// </summary>
        public void OnInGameJournalDialogueOpen()
        {
            InputManager.IsInputEnabled = true;
        }

        public void OnInGameJournalDialogueClosed()
        {
            BlurCameras( false, OnExamineJournalDialogueCameraBlurHidden );
        }

        public void OnExamineObjectDialogueOpen()
        {
            InputManager.IsInputEnabled = true;
        }

        public void OnExamineObjectDialogueClosed()
        {
            BlurCameras( false, OnExamineObjectDialogueCameraBlurHidden );
        }

        public void ShowSubtitles( float duration = 0.0f )
        {
            ShowSubtitles( true, duration );
        }


        /// <summary>
        /// Cancels any pending timed hide before hiding, so a timer set earlier cannot run later.
        /// </summary>
        public void HideSubtitles()
        {
            CancelInvoke( "HideSubtitlesAfterTime" );
            ShowSubtitles( false );
        }

        private void ShowSubtitles( bool show, float duration = 0.0f , bool checkIfSubtitlesAreActive=false)
        {
            if( !_subtitleController )
            {
                return;
            }

            // An explicit hide clears the active flag. A restore call from the toggle keeps it, so
            // it can be honoured later.
            if (!show && !checkIfSubtitlesAreActive) {
                subtitlesAreActive = false;
            }

            // The Shift+S flag overrides everything. A restore call also stays hidden unless
            // subtitles were active.
            if (subtitlesHidden) {
                show = false;
            } else if (checkIfSubtitlesAreActive && !subtitlesAreActive) {
                show = false;
            }

            if (show) {
                subtitlesAreActive = true;
                _subtitleController.OnSubtitlesActive();

                // The last call wins: ShowSubtitles(3) followed by ShowSubtitles(5) one second
                // later cancels the first timer and hides at six seconds. A duration of zero or
                // less means no timed hide.
                CancelInvoke( "HideSubtitlesAfterTime" );
                if( duration > 0.0f )
                {
                    Invoke( "HideSubtitlesAfterTime", duration );
                }
            }
            else {
                _subtitleController.OnSubtitlesInactive();
            }
        }

        /// <summary>
        /// Invoke target for timed hides. The name string in ShowSubtitles and HideSubtitles must
        /// match this method's name.
        /// </summary>
        private void HideSubtitlesAfterTime()
        {
            ShowSubtitles( false );

            subtitlesAreActive = false;
        }

        public void ShowDialogueChoices()
        {
            ShowDialogueChoices( true );
        }

        public void HideDialogueChoices()
        {
            ShowDialogueChoices( false );
        }

        private void ShowDialogueChoices( bool show , bool checkIfDialogueIsActive = false)
        {
            if( !hudUI )
            {
                return;
            }

			// Only direct calls record the request; the toggle's restore call just reads the
			// recorded flag.
			if (!checkIfDialogueIsActive) {
				dialogueIsActive = show;
			}

            if (subtitlesHidden) {
                show = false;
            } else if (checkIfDialogueIsActive && !dialogueIsActive) {
                show = false;
            }

            hudUI.DialoguePanel.gameObject.SetActive (show);

            // Each show schedules the lead-line panel after the serialized delay, and each hide
            // cancels a pending schedule.
            if (show) {
                Invoke( "DelayedDisplayOfDialogueChoiceLeadLineText", TimeToWaitBeforeDisplayingDialogueChoiceLeadLinePanel );
            }
            else {
                CancelInvoke( "DelayedDisplayOfDialogueChoiceLeadLineText" );
            }
        }

        private void SelectCodexTab()
        {
            SelectTab( inventoryPickerController.CodexButton );
        }

        private void SelectObjectivesTab()
        {
            SelectTab( inventoryPickerController.ObjectivesButton );
        }

        private void SelectCollectablesTab()
        {
            SelectTab( inventoryPickerController.CollectablesButton );
        }

        private void SelectJournalTab()
        {
            SelectTab( inventoryPickerController.JournalButton );
        }

        /// <summary>
        /// Tells the picker which item is selected, fires that button's click listeners, scrolls it
        /// into view, then opens the inventory. Every tab selection therefore also tries to open
        /// the inventory.
        /// </summary>
        private void SelectTab( Picker.PickerItem tabButton )
        {
            inventoryPickerController.OnItemSelected( tabButton );
            tabButton.onClick.Invoke();
            tabButton.ScrollToSelfImmediately( false );
            ShowInventory( true );
        }

        #endregion ShowHide Methods

        #region Misc


        /// <summary>
        /// A config hide of the mouse pointer overrides any show request.
        /// </summary>
        public void ShowMouseCursor(bool show)
        {
            show = show && !UIElementsConfig.Instance.UIElementIsHidden( UIElementsConfig.UIElementFlags.MousePointer );
            Cursor.visible = show;
        }

        public void RegisterConversationForDialogueChoiceResponse (fenlarix.rip.Conversation conversationToRegister )
        {
            ConversationWaitingForDialogueChoice = conversationToRegister;
        }

        public void ShowMovieScreen (bool show)
        {
        }

        // This is used by the CharacterMointor to determine whether the characters are allowed to move to the locations the player
        // clicks the mouse on 
        public bool IsHUDBlockingCharacterMovement()
        {
            // Only an open inventory screen blocks movement; every other HUD state returns false.
            if( InventoryScreen && InventoryScreen.Showing )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subscribes a one-shot handler that removes itself when the interaction ends.
        /// </summary>
        public void OnInteractionStarted(IInteraction interaction)
        {
            Singleton<HUD>.Instance.RequestHideInteractions( base.gameObject );
            interaction.OnInteractionEnded += OnInteractionComplete;
        }

        private void OnInteractionComplete(IInteraction interaction)
        {
            interaction.OnInteractionEnded -= OnInteractionComplete;
            Singleton<HUD>.Instance.RequestShowInteractions( base.gameObject );
        }
		#endregion Misc

		#region ISceneSetup

        /// <summary>
        /// Adds this HUD to the coordinator's scene setup list. It is called from AwakeSingleton
        /// and again at every scene setup start.
        /// </summary>
        public void Register()
        {
            StageCoordinator.Instance.RegisterSceneSetupInterface( this );
        }

        public void Unregister()
        {
            StageCoordinator.Instance.UnregisterSceneSetupInterface( this );
        }

        private void RegisterForOnSceneStartCallback()
        {
            StageCoordinator.Instance.onSceneSetupStart += OnSceneSetupStart;
        }

        /// <summary>
        /// Default priority within the coordinator's setup order.
        /// </summary>
        SceneSetupPriority ISceneSetup.Priority
        {
            get { return SceneSetupPriority.Default; }
        }

        public void OnSceneBeacon()
        {
        }

        /// <summary>
        /// Makes sure game init has run, then does the per-scene init once for the current scene.
        /// </summary>
        public void OnAwake()
        {
            if (!GameInitComplete)
            {
                try
                {
                    DoGameInit();
                }
                catch (System.Exception e)
                {
                    Debug.LogErrorFormat("HUD.DoGameInit() BORKED!!\n{0}", e.ToString());
                    throw new System.Exception("HUD.DoGameInit() BORKED!!");
                }
                finally
                {
                    gameInitComplete = true;
                }
            }
            if (!SceneInitComplete)
            {
                DoSceneInit();
            }
        }

        public void OnInitialise()
        {
		}

        public void OnStart()
        {
        }
		
        /// <summary>
        /// Runs once scene data is loaded: it initialises the collectables picker, leaves the setup
        /// list and sets the cameo to the current leader without animation.
        /// </summary>
        public void OnSceneSetupComplete()
        {
            if( null != _inventoryScreen )
            {
                // Init anything that relies on scene data being loaded
                _inventoryScreen.Inventory.CollectablesPickerController.Initialise();
            }

            // We're done so deregister
            Unregister();

            // Set up our intial character portrait.
            if( hudUI )
            {
                Character activeCharacter = ActorList.Instance.Leader;
                if( activeCharacter != null )
                {
                    hudUI.CameoImage.sprite = activeCharacter.CharacterImageForUI;
                }
            }
        }

		#endregion ISceneSetup
		
		#region Camera Blur
			
		/// <summary>
		/// RewindAnim runs before Show and OnShow after it, then input disabled by BlurCameras is
		/// turned back on.
		/// </summary>
		private void OnInventoryCameraBlurVisible()
		{
            inventoryShowHideAnim.RewindAnim();
			_inventoryScreen.Show();
            inventoryShowHideAnim.OnShow();

            InputManager.IsInputEnabled = true;
		}
		
		private void OnInventoryCameraBlurHidden()
		{
            // Input is restored only when the Inventory state was actually popped.
            if( !GuiViewController.Instance.PopGuiViewState( EGuiViewState.Inventory, null ) )
            {
                return;
            }

            InputManager.IsInputEnabled = true;
		}

        public void OnExamineJournalDialogueCameraBlurVisible()
        {
            JournalLoadManager.Instance.InGameJournalViewController.Show();
        }

        public void OnExamineJournalDialogueCameraBlurHidden()
        {
            // Pops the Journal state without checking the result, unlike the other hidden
            // callbacks, and always restores input.
            GuiViewController.Instance.PopGuiViewState( EGuiViewState.Journal, null );
            InputManager.IsInputEnabled = true;
        }
		
        public void OnExamineObjectDialogueCameraBlurVisible()
        {
            _inventoryObjectDialogue.ShowDialogue();
        }

        public void OnExamineObjectDialogueCameraBlurHidden()
        {
            if( !GuiViewController.Instance.PopGuiViewState( EGuiViewState.ObjectViewer, null ) )
            {
                return;
            }
            
            InputManager.IsInputEnabled = true;
        }

        private void OnCloseExamineObjectComplete()
        {
            // Combines the Inventory and ObjectViewer flags into one bit mask and passes it to
            // UIElementsConfig with false, then restores input.
            uint flags = 0;
            flags |= (uint)UIElementsConfig.UIElementFlags.Inventory;
            flags |= (uint)UIElementsConfig.UIElementFlags.ObjectViewer;

            UIElementsConfig.Instance.ShowUIElement( flags, this.gameObject, false );

            InputManager.IsInputEnabled = true;
        }

		/// <summary>
		/// Called after camera blur has completed - sets our state accordingly and runs the supplied onComplete delegate
		/// </summary>
		private void OnBlurComplete( TweenCallback callback, bool isBlurred )
		{
            // The state is recorded before the callback runs, so a callback that starts another
            // blur sees the new state.
            isCameraBlurred = isBlurred;
            callback();
		}

		/// <summary>
		/// Target values for a full blur. Unblurring tweens each of them back to zero.
		/// </summary>
		int blurDownsample = 1;
		float blurSize = 9f;
		int blurIterations = 4;

		/// <summary>
		/// Length of the size tween. It also sets when the completion callback fires and, on
		/// unblur, the timing of the other two tweens.
		/// </summary>
		float sizeDuration = 0.5f;
		float iterationDefaultDelay = 0.1f;
		float iterationDuration = 0.3f;

		/// <summary>
		/// Single blur description that the tweens mutate in place and OnBlurAnimUpdate pushes to
		/// the camera director.
		/// </summary>
		CameraBlurData blurData = new CameraBlurData();

		/// <summary>
		/// Ani the blur in or out
		/// </summary>
		public void BlurCameras( bool blur, TweenCallback callback )
		{
			// Don't do anything if we're already blurred/not-blurred
			if( isCameraBlurred == blur )
			{
				// Already in the requested state: the callback runs at once, within this call, and
				// no tween is created.
				OnBlurComplete( callback, blur );
				return;
			}

			// Tweens three blur settings between zero and their full values. Only the size tween
			// has update and completion hooks, so the camera sees changes from the other two at
			// the size tween's next update, and the callback fires when the size tween ends.
			if( blur )
			{
                // Input is switched off only when blurring. Several of the callbacks above switch
                // it back on.
                InputManager.IsInputEnabled = false;
			}

			int blurIterationsToUse = blur? blurIterations : 0;
			float blurSizeToUse = blur? blurSize : 0.0f;
			int downsampleAmount = blur? blurDownsample : 0;

			float iteratorDelay;
			float sizeDelay;
			float sizeDuration;
			float downsampleDelay;
			
			if( blur )
			{
                iteratorDelay = iterationDefaultDelay;
				sizeDelay = 0f;
				sizeDuration = 0f;
				downsampleDelay = 0f;
			}
			else
			{
                // Unblur timings: the iteration delay is 0.5 − (0.3 + 0.1) = 0.1, so iterations
                // fall to 0 between 0.1 s and 0.4 s, inside the 0.5 s size tween. On blur,
                // iterations rise from 0.1 s to 0.4 s.
                iteratorDelay = this.sizeDuration - (iterationDuration + iterationDefaultDelay);
				sizeDelay = 0f;
				sizeDuration = this.sizeDuration;
				downsampleDelay = 0;
			}

			DOTween.defaultTimeScaleIndependent = true;
			// The (int) cast truncates, so iterations reach 4 only at the very end of the tween.
			DOTween.To(()=> blurData.BlurIterations, x => blurData.BlurIterations = (int)x, (float)blurIterationsToUse, iterationDuration).SetDelay( iteratorDelay );
			DOTween.To(()=> blurData.BlurSize, x => blurData.BlurSize = x, blurSizeToUse, this.sizeDuration).SetDelay( sizeDelay ).OnUpdate( OnBlurAnimUpdate ).OnComplete( ()=>
			{
				OnBlurComplete( callback, blur );
			});
			// Uses the local sizeDuration as its delay with zero duration, so downsample snaps to
			// 1 at once when blurring and to 0 at 0.5 s when unblurring.
			DOTween.To(()=> blurData.BlurDownsample, x => blurData.BlurDownsample = (int)x, (float)downsampleAmount, downsampleDelay).SetDelay( sizeDuration );
		}
		
        public void OnBlurAnimUpdate()
		{
			// Each size-tween update hands the shared data to the director, then applies it to the
			// active camera, adding a BlurOptimized component when the camera has none. Without an
			// active camera, only the director is updated.
			CameraDirector.director.CameraBlurData = blurData;

			Camera currentActiveCamera = CameraDirector.director.activeCamera;
			if( currentActiveCamera == null ) return;
			
            BlurOptimized blurOpt = currentActiveCamera.GetComponent<BlurOptimized>();
			if( blurOpt == null )
			{	
                blurOpt = currentActiveCamera.gameObject.AddComponent<BlurOptimized>();
			}
			
			blurData.UpdateBlurSettings( blurOpt );
		}

        CameraBrightnessData cameraBrightnessData = new CameraBrightnessData();
        public void OnBrightnessUpdate(float fValue) {
            // Clamped to 0–2 before use: 2.5 becomes 2, and −0.3 becomes 0.
            float brightness = Mathf.Clamp(fValue, 0f, 2.0f);
            cameraBrightnessData.Brightness = brightness;
            CameraDirector.director.CameraBrightnessData = cameraBrightnessData;
            CameraDirector.director.UpdateCameraBrightnessData();
        }
		
		#endregion Camera Blur
    }
}
