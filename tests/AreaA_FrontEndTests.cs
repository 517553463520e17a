using System;
using System.Collections.Generic;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.savedata;
using fenlarix.rip.ui;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Area A: the front end and its menus (splash, intro movie, main menu, new game, continue,
    /// settings, quit, pause menu, chapter select, language, simple menus).
    /// </summary>
    public class AreaA_FrontEndTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Buttons are found, and their order checked, by SelectedTextString, which the menus fill
        /// with these keys.
        /// </summary>
        const string NewGame = "FrontEnd_Menu/NEW_GAME", Continue = "FrontEnd_Menu/CONTINUE", Settings = "FrontEnd_Menu/SETTINGS";
        const string Quit = "InGame_PauseMenu/QUIT_GAME", Resume = "InGame_PauseMenu/RESUME_GAME";
        /// <summary>
        /// The scene the new-game chapter lists; OnActiveSceneChanged fills it when it becomes
        /// active, and tests wait for the active scene to carry this name.
        /// </summary>
        const string GameSceneName = "Mortuary";
        /// <summary>
        /// Guid under which NewGameData lists the chapter in the entity catalogue; the time of day
        /// is listed under its own Guid.
        /// </summary>
        const string ChapterGuid = "0a7e1c2d3f4a4b5c8d9e0f1a2b3c4d01";

        /// <summary>
        /// The handler is static and the event outlives the test, so each instance's subscription
        /// has to be removed in Dispose, or it would fire again during later tests.
        /// </summary>
        public AreaA_FrontEndTests() { SceneManager.activeSceneChanged += OnActiveSceneChanged; }

        void IDisposable.Dispose()
        {
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;
            // The base class's cleanup runs after the handler is unhooked.
            Dispose();
        }

        /// <summary>Scene content is not loaded, so the game scene gets what it holds when it becomes active.</summary>
        static void OnActiveSceneChanged(Scene old, Scene now) { if (now.name == GameSceneName) GameScene(); }

        /// <summary>What a game scene holds that the front end's jobs meet: its load beacon and a camera director with a camera.</summary>
        static void GameScene()
        {
            new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            // The cameras object is kept inactive while its camera child and CameraDirector are
            // added, so the director only wakes when the object is activated, with its camera
            // already in place.
            var cameras = Inactive("Cameras");
            new GameObject("Main").AddComponent<Camera>().transform.SetParent(cameras.transform, false);
            cameras.AddComponent<CameraDirector>();
            cameras.SetActive(true);
        }

        // ---- helpers ----

        static void Click(Component c) => ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        /// <summary>
        /// Pressing the key and stepping one 60 Hz frame lets the key be seen by the components
        /// updating in that frame.
        /// </summary>
        static void Press(KeyCode key) { EngineLoop.PressKey(key); EngineLoop.Step(1f / 60f); }
        /// <summary>
        /// Logged exceptions plus error-level entries; most tests require this to be 0.
        /// </summary>
        static int Faults => EngineLoop.ExceptionCount + EngineLoop.ErrorCount;

        /// <summary>
        /// Parenting with false keeps local values, so the part takes on the parent's local space.
        /// </summary>
        static T Part<T>(string name, Transform parent) where T : Component
        {
            var part = new GameObject(name).AddComponent<T>();
            part.transform.SetParent(parent, false);
            return part;
        }

        /// <summary>
        /// A screen counts as shown when the content in its private _screenRootGO is active in the
        /// hierarchy, which also needs the controller's object and all its parents active.
        /// </summary>
        static bool Visible(FrontEndScreenController screen) => ((GameObject)Get(screen, "_screenRootGO")).activeInHierarchy;

        /// <summary>
        /// Searches inactive buttons too and throws unless exactly one carries this caption, so a
        /// missing or duplicated button fails the test.
        /// </summary>
        static FrontEndMenuButton ButtonIn(Component holder, string text)
            => holder.GetComponentsInChildren<FrontEndMenuButton>(true).Single(b => b.SelectedTextString == text);

        /// <summary>A front-end screen: its controller on an active object, its content hidden.</summary>
        static (FrontEndScreenController screen, GameObject content) Screen(string name, Transform parent)
        {
            // Returned still inactive; callers activate the screen object only after adding their
            // own screen components to it.
            var go = Inactive(name, parent);
            var content = Inactive("Content", go.transform);
            // Set returns its target, so the controller comes back with _screenRootGO pointing at
            // the hidden content.
            var screen = Set(go.AddComponent<FrontEndScreenController>(), "_screenRootGO", content);
            return (screen, content);
        }

        /// <summary>
        /// The chapter a new game starts and its first scene with its time of day, listed in the entity
        /// catalogue by fixed Guids as the project's catalogue asset lists them.
        /// </summary>
        static (ChapterDataSO chapter, SceneDataSO scene) NewGameData()
        {
            var chapter = Asset<ChapterDataSO>("Chapter1");
            // The chapter gets empty, non-null objective and interaction-prefab arrays.
            Set(chapter, "objectives", new ObjectiveSO[0]);
            Set(chapter, "interactionPrefabs", new GameObject[0]);
            var dusk = Asset<TimeOfDaySO>("Dusk");
            // Each chained Set returns the scene asset: its scene name is GameSceneName, its menu
            // name is the label chapter select shows in A10, and its time of day is Dusk.
            var scene = Set(Set(Set(Asset<SceneDataSO>(GameSceneName), "_sceneName", GameSceneName), "_menuName", "Locations/Mortuary"), "_timeOfDay", dusk);
            Set(chapter, "_sceneList", new[] { scene });
            // Each call appends entries to the shared catalogue; A10 reads the chapter back with
            // Single(), so it relies on one chapter entry being present.
            EntityCatalogueSO data = EntityCatalogue.Instance.Data;
            data.chapterList.Add(new ChapterDataSOData { GuidAsString = ChapterGuid, chapter = chapter, name = chapter.name });
            data.timeOfDayList.Add(new TimeOfDaySOData { GuidAsString = "0a7e1c2d3f4a4b5c8d9e0f1a2b3c4d02", timeOfDay = dusk, name = dusk.name });
            return (chapter, scene);
        }

        /// <summary>
        /// Handles to the parts of one built front end, filled by BuildFrontEnd and used by the
        /// tests to click and inspect.
        /// </summary>
        sealed class FrontEnd
        {
            public GameObject root;
            public FrontEndManager manager;
            public FrontEndScreenController main, settings, failed;
            public MainMenu menu;
            public SettingsController settingsController;
            public DialogueBox dialogue;
            public FrontEndMenuButton Button(string text) => ButtonIn(menu, text);

            /// <summary>Wakes the scene, as Unity does once it is loaded.</summary>
            public FrontEnd Start(FrontEndScreenController startScreen = null)
            {
                // With no screen given the main menu starts; _startScreen has to be set before the
                // root is activated, as activation wakes the manager.
                Set(manager, "_startScreen", startScreen ?? main);
                root.SetActive(true);
                // Half a second of frames lets the start screen finish its own setup before the
                // test acts.
                EngineLoop.Run(0.5f);
                return this;
            }
        }

        /// <summary>
        /// The front-end scene as it holds its parts: the singleton spawner and load beacon, the
        /// manager, the main menu (buttons from the button prefab), the settings and load-failed
        /// screens and the yes/no dialogue. Left asleep so a test can add its start screen.
        /// </summary>
        static FrontEnd BuildFrontEnd()
        {
            // The catalogue entries come first so the main menu screen can be handed the chapter
            // and scene below.
            var (chapter, scene) = NewGameData();
            var fe = new FrontEnd();
            // Renamed so the front end can be told from the game scene by name, which A5 and A9
            // check.
            Scene front = SceneManager.GetActiveScene();
            front.name = "FrontEndScene";
            fe.root = Inactive("FrontEnd");
            fe.root.AddComponent<SingletonSpawner>();
            fe.root.AddComponent<SceneLoadBeacon>();
            fe.manager = fe.root.AddComponent<FrontEndManager>();

            GameObject mainContent;
            (fe.main, mainContent) = Screen("MainMenuScreen", fe.root.transform);
            fe.menu = mainContent.AddComponent<MainMenu>();
            // Menu buttons are built from the button prefab loaded from Resources.
            Set(fe.menu, "buttonPrefab", Resources.Load<GameObject>("Prefabs/UI/MenuButtonPrefab"));
            Set(fe.menu, "buttonPanel", Part<RectTransform>("Buttons", mainContent.transform));

            GameObject settingsContent;
            (fe.settings, settingsContent) = Screen("SettingsScreen", fe.root.transform);
            fe.settings.gameObject.AddComponent<FrontEndSettingsScreen>();
            fe.settingsController = Set(settingsContent.AddComponent<SettingsController>(), "isFrontEnd", true);
            // Each slider is named after the private field it fills, which lets later checks find
            // it by name; subtitles run 0 to 1, the others 0 to 10 in whole steps, so a music
            // value of 4 reaches the RTPC as 0.4 in A4.
            foreach (string slider in new[] { "_brightnessSlider", "_sfxSlider", "_dialogueSlider", "_musicSlider", "_subTitlesSlider" })
            {
                var s = Part<Slider>(slider, settingsContent.transform);
                s.maxValue = slider == "_subTitlesSlider" ? 1 : 10;
                s.wholeNumbers = true;
                Set(fe.settingsController, slider, s);
            }

            GameObject failedContent;
            (fe.failed, failedContent) = Screen("LoadFailedScreen", fe.root.transform);
            var failedScreen = failedContent.AddComponent<SaveDataLoadFailedScreen>();
            // The load-failed screen's OK is a prefab button wired by hand to OnConfirmButton,
            // leading to nextScreen, the main menu.
            var ok = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/MenuButtonPrefab"), failedContent.transform).GetComponent<Button>();
            ok.onClick.AddListener(failedScreen.OnConfirmButton);
            Set(Set(failedScreen, "nextScreen", fe.main), "ConfirmButton", ok);

            // Parented under the root and hidden; the new-game and quit prompts show it.
            fe.dialogue = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DialogueBoxPrefab"), fe.root.transform).GetComponent<DialogueBox>();
            fe.dialogue.gameObject.SetActive(false);

            // MainMenuScreen is added last, once every screen and the dialogue it is given exist.
            var mainScreen = fe.main.gameObject.AddComponent<MainMenuScreen>();
            Set(mainScreen, "mainMenu", fe.menu);
            Set(mainScreen, "_newGameChapterData", chapter);
            Set(mainScreen, "_newGameSceneData", scene);
            Set(mainScreen, "settingsScreen", fe.settings);
            Set(mainScreen, "saveDataLoadFailedScreen", fe.failed);
            Set(mainScreen, "_dialogueBox", fe.dialogue);
            // Activating the screens wakes nothing yet, as the root is still inactive until
            // FrontEnd.Start.
            foreach (var s in new[] { fe.main, fe.settings, fe.failed }) s.gameObject.SetActive(true);
            return fe;
        }

        /// <summary>A player in the game: the front end, New Game, the chapter's scene launched.</summary>
        static void InGame()
        {
            // RunUntil's second argument bounds how long it waits, here 8 s for the fade, the
            // scene load and the game scene to allow pausing.
            var fe = BuildFrontEnd().Start();
            Click(fe.Button(NewGame));
            Assert.True(EngineLoop.RunUntil(() => GameState.CanPause, 8));
        }

        /// <summary>The state a previous session saved: the chapter, the scene and its time of day.</summary>
        static void SavedInAnEarlierSession()
        {
            // Sets the GameState a save would hold and resets the engine loop; the front end built
            // afterwards still finds it, as A4 and A6 check by expecting Continue.
            var (chapter, scene) = NewGameData();
            GameState.CurrentChapter = chapter;
            GameState.CurrentScene = GameSceneName;
            GameState.CurrentTimeOfDayStack = new[] { scene.TimeOfDay };
            EngineLoop.Reset();
        }

        /// <summary>
        /// Dialogue parts come from the box's private fields; leftButton answers yes and
        /// rightButton no, as the quit and new-game tests show.
        /// </summary>
        static Button DialogueButton(DialogueBox box, string which) => (Button)Get(box, which);
        static string DialogueText(DialogueBox box) => ((Text)Get(box, "statementText")).text;
        /// <summary>
        /// Opacity of FadeOut's overlay: 1 while the screen is covered, 0 once the fade has lifted.
        /// </summary>
        static float CurtainAlpha => ((CanvasGroup)Get(FadeOut.Instance, "overlay")).alpha;

        // ---- A2 splash ----

        /// <summary>A timed splash as the front end's first screen, handing on to the main menu.</summary>
        static (FrontEndScreenController screen, Button close) Splash(FrontEnd fe, eScreenSkippable skippable = eScreenSkippable.Never)
        {
            var (screen, content) = Screen("SplashScreen", fe.root.transform);
            var splash = content.AddComponent<SplashScreen>();
            var close = Part<Button>("Close", content.transform);
            close.onClick.AddListener(splash.OnCloseButton);
            Set(splash, "nextScreen", fe.main);
            // Three seconds on screen, so the splash is still up after 1 s and gone after 3 s in
            // total.
            Set(splash, "screenDuration", 3f);
            Set(splash, "closeButton", close);
            // Never keeps the splash on screen; OnSaveGameExists lets it be passed at once when a
            // save exists, as A2's second half checks.
            Set(splash, "skippableOn", skippable);
            Set(splash, "screenIDTag", "Splash");
            screen.gameObject.SetActive(true);
            return (screen, close);
        }

        [Fact]
        public void A2_SplashShowsItsCloseButtonAfterItsPauseThenHandsOnToTheMainMenu()
        {
            var fe = BuildFrontEnd();
            var (splash, close) = Splash(fe);
            fe.Start(splash);

            Assert.True(Visible(splash));
            Assert.False(close.gameObject.activeSelf);
            EngineLoop.Run(1);
            Assert.True(close.gameObject.activeSelf);
            Assert.True(Visible(splash));

            // 1 s plus 2 s reaches the 3 s screenDuration, so the splash gives way to its
            // nextScreen.
            EngineLoop.Run(2);
            Assert.False(Visible(splash));
            Assert.True(Visible(fe.main));
            // With no save there is no Continue; the order is checked, not just membership.
            Assert.Equal(new[] { NewGame, Settings, Quit }, fe.menu.GetComponentsInChildren<FrontEndMenuButton>().Select(b => b.SelectedTextString));
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A2_SpaceSkipsOnlyAfterThePause_ASeenSplashOrOneSkippableOnASaveIsPassedAtOnce()
        {
            var fe = BuildFrontEnd();
            var (splash, _) = Splash(fe);
            fe.Start(splash);
            // Start has already run 0.5 s, so this Space comes before the splash's pause ends and
            // is ignored; the second one, about 0.7 s later, comes after it and passes the splash.
            Press(KeyCode.Space);
            EngineLoop.Run(0.2f);
            Assert.True(Visible(splash));
            EngineLoop.Run(0.5f);
            Press(KeyCode.Space);
            Assert.True(Visible(fe.main));

            // Showing the splash a second time passes straight to the main menu, as it has been
            // seen.
            fe.manager.SetFrontEndScreen(splash);
            Assert.False(Visible(splash));
            Assert.True(Visible(fe.main));

            // An autosave entry makes a save exist; after the reset a new front end is built while
            // that save is still found.
            SaveDataManager.Instance.AddJsonData(Guid.NewGuid(), "{}", autoSave: true);
            EngineLoop.Reset();
            fe = BuildFrontEnd();
            var (skipped, _) = Splash(fe, eScreenSkippable.OnSaveGameExists);
            // With the tag emptied, the existing save is what lets this splash be passed.
            Set(skipped.GetComponentInChildren<SplashScreen>(true), "screenIDTag", "");
            fe.Start(skipped);
            Assert.False(Visible(skipped));
            Assert.True(Visible(fe.main));
        }

        // ---- A3 intro movie ----

        [Fact]
        public void A3_IntroMoviePlaysUnderTheMovieViewSpaceSkipsItThenTheNextScreenAndItsEndTriggerables()
        {
            var fe = BuildFrontEnd();
            var player = Inactive("MoviePlayer", fe.root.transform);
            var video = player.AddComponent<VideoPlayer>();
            // playOnAwake is off so the movie starts only when PlayMovieScreen plays it.
            video.playOnAwake = false;
            video.targetCamera = player.AddComponent<Camera>();
            Set(Set(player.AddComponent<VideoPlayerController>(), "_UnityVidPlayer", video), "_audioSource", player.AddComponent<AudioSource>());
            player.SetActive(true);
            var music = Inactive("MenuMusic", fe.root.transform);
            // The end trigger is an AkState setting Music to FrontEnd, reached through the
            // AkTriggerable's handler list; its effect shows in AkSoundEngine.States.
            var state = music.AddComponent<AkState>();
            state.stateGroup = "Music"; state.state = "FrontEnd";
            var onEnd = Set(music.AddComponent<AkTriggerable>(), "akEventHandlers", new List<AkUnityEventHandler> { state });
            music.SetActive(true);
            var (screen, content) = Screen("IntroMovie", fe.root.transform);
            var background = Part<Image>("Background", content.transform).gameObject;
            var movie = content.AddComponent<PlayMovieScreen>();
            Set(movie, "nextScreen", fe.main);
            Set(movie, "CanvasBackground", background);
            Set(movie, "_videoClip", new VideoClip { name = "Intro", length = 30 });
            Set(movie, "triggerEventsOnEnd", new List<MonoBehaviour> { onEnd });
            screen.gameObject.SetActive(true);
            fe.Start(screen);

            EngineLoop.Run(1);
            Assert.True(video.isPlaying);
            Assert.True(video.targetCamera.enabled);
            Assert.False(background.activeSelf);
            Assert.Equal(EGuiViewState.Movie, GuiViewController.Instance.CurrentState);

            Press(KeyCode.Space);
            // Space moves playback near the end (at least 27.9 of 30 s) rather than cutting it, so
            // the movie then finishes within 3 s and hands on.
            Assert.True(video.time >= 27.9);
            Assert.True(EngineLoop.RunUntil(() => Visible(fe.main), 3));
            Assert.False(Visible(screen));
            Assert.False(video.targetCamera.enabled);
            Assert.NotEqual(EGuiViewState.Movie, GuiViewController.Instance.CurrentState);
            // The end triggerables ran, setting the Music state group.
            Assert.Equal("FrontEnd", AkSoundEngine.States["Music"]);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- A4 main menu ----

        [Fact]
        public void A4_MainMenuButtonsAnswerHoverAndActOnceTheirClickAnimationEnds()
        {
            var fe = BuildFrontEnd().Start();
            var settings = fe.Button(Settings);
            Assert.False(settings.SelectedText.gameObject.activeSelf);

            // Pointer enter swaps the unselected caption for the selected one and posts the
            // roll-on sound.
            ExecuteEvents.Execute(settings.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.True(settings.SelectedText.gameObject.activeSelf);
            Assert.False(settings.UnselectedText.gameObject.activeSelf);
            Assert.Contains(AkEventId.PLAY_MENU_ROLLON, AkSoundEngine.PostedEvents);
            // After 0.4 s the underline has faded fully in.
            EngineLoop.Run(0.4f);
            Assert.Equal(1f, settings.transform.Find("Underline").GetComponent<Image>().color.a);

            // The click posts the select sound at once, but the screen changes only once the click
            // animation ends, within 0.4 s.
            Click(settings);
            Assert.Contains(AkEventId.PLAY_MENU_SELECT, AkSoundEngine.PostedEvents);
            Assert.True(Visible(fe.main));
            EngineLoop.Run(0.4f);
            Assert.False(Visible(fe.main));
            Assert.True(Visible(fe.settings));

            var sliders = fe.settings.GetComponentsInChildren<Slider>();
            sliders.Single(s => s.name == "_musicSlider").value = 4;
            sliders.Single(s => s.name == "_brightnessSlider").value = 8;
            // Music slider 4 of 10 reaches the music RTPC as 0.4.
            Assert.Equal(0.4f, AkSoundEngine.RTPCValues["Audio_Settings_MUS"], 3);
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A4_AnUnfinishedSaveOffersContinueAndNewGame_AFinishedOneOnlyANewStart()
        {
            // A saved, unfinished game puts Continue first.
            SavedInAnEarlierSession();
            var fe = BuildFrontEnd().Start();
            Assert.Equal(new[] { Continue, NewGame, Settings, Quit }, fe.menu.GetComponentsInChildren<FrontEndMenuButton>().Select(b => b.SelectedTextString));

            // Marking the game complete and starting a new session drops Continue.
            GameState.GameComplete = true;
            EngineLoop.Reset();
            fe = BuildFrontEnd().Start();
            Assert.Equal(new[] { NewGame, Settings, Quit }, fe.menu.GetComponentsInChildren<FrontEndMenuButton>().Select(b => b.SelectedTextString));
            Assert.Equal(0, Faults);
        }

        // ---- A5 new game ----

        [Fact]
        public void A5_NewGameLoadsTheChapterAndItsSceneBehindAFadeAndSavesThem()
        {
            var fe = BuildFrontEnd().Start();
            Click(fe.Button(NewGame));
            // The fade starts while the front-end scene is still active, so the load happens
            // behind it.
            Assert.True(EngineLoop.RunUntil(() => FadeOut.Instance.IsFading(), 1));
            Assert.Equal("FrontEndScene", SceneManager.GetActiveScene().name);

            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameSceneName, 5));
            // When the game scene becomes active the curtain is fully closed and the front-end
            // root is destroyed; Unity's overloaded == makes a destroyed object equal null.
            Assert.Equal(1f, CurtainAlpha);
            Assert.True(fe.root == null);
            // Both must come true: pausing allowed and the curtain lifted.
            Assert.True(EngineLoop.RunUntil(() => GameState.CanPause && CurtainAlpha == 0f, 5));

            Assert.Equal("Chapter1", GameState.CurrentChapter.name);
            // Reset and re-registering the catalogue data stand for a new session; the save is
            // then read back and must hold a valid state for the same scene.
            EngineLoop.Reset();
            NewGameData();
            Assert.True(SaveDataManager.SaveGameExists());
            SaveDataManager.Instance.ReadSaveData();
            GameState.LoadGameStateData();
            Assert.True(GameState.Instance.IsValid());
            Assert.Equal(GameSceneName, GameState.CurrentScene);
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A5_NewGameOverAnUnfinishedSaveAsksFirst_YesWipesTheSaveAndStarts()
        {
            var old = Guid.NewGuid();
            // A save entry under its own Guid, which answering yes must delete.
            SaveDataManager.Instance.AddJsonData(old, "{\"clues\":3}");
            SavedInAnEarlierSession();
            var fe = BuildFrontEnd().Start();
            Click(fe.Button(NewGame));
            EngineLoop.Run(0.4f);
            Assert.True(fe.dialogue.gameObject.activeInHierarchy);
            // Only the prompt's opening sentence is checked.
            Assert.StartsWith("Starting a New Game will overwrite your save.", DialogueText(fe.dialogue));
            Assert.Equal("FrontEndScene", SceneManager.GetActiveScene().name);

            // leftButton is yes: the box closes, the old entry is gone and the game scene loads.
            Click(DialogueButton(fe.dialogue, "leftButton"));
            Assert.False(fe.dialogue.gameObject.activeInHierarchy);
            Assert.False(SaveDataManager.Instance.GetJsonData(old, out _));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameSceneName, 5));
            Assert.Equal(0, Faults);
        }

        // ---- A6 continue ----

        [Fact]
        public void A6_ContinueRestoresTheSavedChapterAndScene()
        {
            SavedInAnEarlierSession();
            var fe = BuildFrontEnd().Start();
            Click(fe.Button(Continue));

            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameSceneName, 5));
            Assert.Equal("Chapter1", GameState.CurrentChapter.name);
            // The time of day restored is the saved Dusk, now held by StageCoordinator.
            Assert.Equal("Dusk", StageCoordinator.Instance.TimeOfDay.name);
            Assert.True(EngineLoop.RunUntil(() => GameState.CanPause, 5));
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A6_ContinueOnASaveWithoutAValidStateShowsTheLoadFailedScreenAndItsOkReturns()
        {
            // What a start in an unnamed first scene leaves: the scene name alone, no chapter or time of day.
            GameState.CurrentScene = "Untitled";
            EngineLoop.Reset();
            var fe = BuildFrontEnd().Start();
            // Building the front end already logs the invalid state.
            Assert.Contains(EngineLoop.Log, l => l.Contains("GAME STATE DATA INVALID"));
            Click(fe.Button(Continue));
            EngineLoop.Run(0.5f);

            // Continue leads to the load-failed screen and no scene change.
            Assert.True(Visible(fe.failed));
            Assert.False(Visible(fe.main));
            Assert.Equal("FrontEndScene", SceneManager.GetActiveScene().name);
            // The OK button, found through its FrontEndMenuButton, leads back to the main menu.
            Click(fe.failed.GetComponentInChildren<FrontEndMenuButton>());
            Assert.True(Visible(fe.main));
            // Only exceptions are counted here, since this test expects the invalid-state message
            // in the log.
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- A7 settings ----

        [Fact]
        public void A7_InGameSettingsSlidersReachBrightnessTheWwiseVolumesAndSubtitles()
        {
            InGame();
            // Esc opens the pause menu, whose Settings button shows the pause menu's own settings
            // screen.
            Press(KeyCode.Escape);
            EngineLoop.Run(1);
            var pause = HUD.Instance.PauseMenuScreen;
            Click(ButtonIn(pause, Settings));
            EngineLoop.Run(0.5f);
            var screen = pause.SettingsScreen;
            Assert.True(screen.gameObject.activeInHierarchy);

            Slider Slider(string field) => (Slider)Get(screen.SettingsController, field);
            // Worked values: brightness 8 is checked as 1.6, sfx 3 as 0.3, dialogue 7 as 0.7 on
            // the VOX RTPC, music 2 as 0.2, and subtitles 0 turns subtitles off in the HUD's
            // subtitle controller.
            Slider("_brightnessSlider").value = 8;
            Slider("_sfxSlider").value = 3;
            Slider("_dialogueSlider").value = 7;
            Slider("_musicSlider").value = 2;
            Slider("_subTitlesSlider").value = 0;

            // BrightnessComponent is searched under the game scene's CameraDirector, inactive
            // children included.
            var brightness = UnityEngine.Object.FindObjectOfType<CameraDirector>().GetComponentInChildren<BrightnessComponent>(true);
            Assert.Equal(1.6f, (float)Get(brightness, "brightness"), 3);
            Assert.Equal(0.3f, AkSoundEngine.RTPCValues["Audio_Settings_SFX"], 3);
            Assert.Equal(0.7f, AkSoundEngine.RTPCValues["Audio_Settings_VOX"], 3);
            Assert.Equal(0.2f, AkSoundEngine.RTPCValues["Audio_Settings_MUS"], 3);
            Assert.False((bool)Get(Get(HUD.Instance, "_subtitleController"), "_enabledInSettings"));

            // Close returns to the pause menu's content, not to the game.
            Click(screen.transform.Find("CloseButton"));
            Assert.False(screen.gameObject.activeInHierarchy);
            Assert.True(((GameObject)Get(pause, "_pauseMenuContentContainer")).activeInHierarchy);
            Assert.Equal(0, Faults);
        }

        // ---- A8 quit ----

        [Fact]
        public void A8_QuitAsksYesOrNo_NoStays_YesQuits()
        {
            var fe = BuildFrontEnd().Start();
            Click(fe.Button(Quit));
            EngineLoop.Run(0.4f);
            Assert.True(fe.dialogue.gameObject.activeInHierarchy);
            Assert.Equal("Really quit game?", DialogueText(fe.dialogue));

            // rightButton is no: the box hides and no quit is requested.
            Click(DialogueButton(fe.dialogue, "rightButton"));
            Assert.False(fe.dialogue.gameObject.activeInHierarchy);
            Assert.False(EngineLoop.QuitRequested);

            Click(fe.Button(Quit));
            EngineLoop.Run(0.4f);
            // leftButton is yes; quitting is seen through EngineLoop.QuitRequested.
            Click(DialogueButton(fe.dialogue, "leftButton"));
            Assert.True(EngineLoop.QuitRequested);
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A8_ExitScreenCancelReturnsToItsNextScreen_ConfirmQuits()
        {
            var fe = BuildFrontEnd();
            var (screen, content) = Screen("ExitScreen", fe.root.transform);
            var exit = content.AddComponent<ExitGameScreen>();
            Button Choice(UnityEngine.Events.UnityAction action)
            {
                var b = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/MenuButtonPrefab"), content.transform).GetComponent<Button>();
                b.onClick.AddListener(action);
                return b;
            }
            // Confirm and Cancel are prefab buttons wired to the screen's handlers; nextScreen is
            // where Cancel leads.
            Set(Set(Set(exit, "nextScreen", fe.main), "ConfirmButton", Choice(exit.OnConfirmButton)), "CancelButton", Choice(exit.OnCancelButton));
            screen.gameObject.SetActive(true);
            fe.Start(screen);

            Click((Button)Get(exit, "CancelButton"));
            Assert.True(Visible(fe.main));
            Assert.False(EngineLoop.QuitRequested);
            // The exit screen is shown again through the manager before Confirm is tried.
            fe.manager.SetFrontEndScreen(screen);
            Click((Button)Get(exit, "ConfirmButton"));
            Assert.True(EngineLoop.QuitRequested);
        }

        // ---- A9 pause menu ----

        [Fact]
        public void A9_EscPausesTheGameUnderThePauseMenu_ResumeCarriesOn()
        {
            InGame();
            Press(KeyCode.Escape);
            EngineLoop.Run(1);
            var pause = HUD.Instance.PauseMenuScreen;
            var content = (GameObject)Get(pause, "_pauseMenuContentContainer");
            // Pausing sets GameState.Paused, stops time (timeScale 0), posts the pause-all event
            // and shows the pause content.
            Assert.True(GameState.Paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("Pause_All_Fenlarix_Rip", AkSoundEngine.PostedEvents);
            Assert.True(content.activeInHierarchy);
            // The pause menu's order differs from the main menu's: Resume, Quit, Settings.
            Assert.Equal(new[] { Resume, Quit, Settings }, pause.GetComponentsInChildren<FrontEndMenuButton>().Select(b => b.SelectedTextString));

            Click(ButtonIn(pause, Resume));
            EngineLoop.Run(1);
            Assert.False(GameState.Paused);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Resume_All_Fenlarix_Rip", AkSoundEngine.PostedEvents);
            Assert.False(content.activeInHierarchy);
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A9_PauseMenuQuitAsksThenReturnsToTheFrontEndUnpaused()
        {
            InGame();
            Press(KeyCode.Escape);
            EngineLoop.Run(1);
            Click(ButtonIn(HUD.Instance.PauseMenuScreen, Quit));
            EngineLoop.Run(0.4f);
            var box = HUD.Instance.DialogueBox;
            Assert.True(box.gameObject.activeInHierarchy);
            Assert.Equal("Really quit game?", DialogueText(box));

            // Yes returns to the front-end scene, with the game scene's CameraDirector gone and
            // the pause undone.
            Click(DialogueButton(box, "leftButton"));
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "FrontEndScene", 5));
            EngineLoop.Run(1);
            Assert.False(GameState.Paused);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(UnityEngine.Object.FindObjectOfType<CameraDirector>());
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A9_EscDoesNothingWhileTheFrontEndBlocksPausing()
        {
            BuildFrontEnd().Start();
            // The front end keeps CanPause false, so Esc leaves time and the pause menu untouched.
            Assert.False(GameState.CanPause);
            Press(KeyCode.Escape);
            EngineLoop.Run(1);
            Assert.False(GameState.Paused);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(((GameObject)Get(HUD.Instance.PauseMenuScreen, "_pauseMenuContentContainer")).activeInHierarchy);
        }

        // ---- A10 chapter select ----

        [Fact]
        public void A10_ChapterSelectListsEachChaptersScenesAndLoadsThePickedOne()
        {
            var fe = BuildFrontEnd();
            var chapter = EntityCatalogue.Instance.Data.chapterList.Single().chapter;
            var template = new GameObject("LevelButtonPrefab");
            // Parented under an inactive object, the template stays dormant and serves only to be
            // instantiated.
            template.transform.SetParent(Inactive("Prefabs").transform, false);
            var button = template.AddComponent<LevelSelectMenuButtonController>();
            foreach (string part in new[] { "HoverButtonContent", "SelectedButtonContent", "NormalButtonContent" })
                Set(button, part, Part<RectTransform>(part, template.transform).gameObject);
            foreach (string text in new[] { "_normalText", "_highlightText", "_selectText" })
                Set(button, text, Part<Text>(text, template.transform));
            var (screen, content) = Screen("ChapterSelect", fe.root.transform);
            var list = Part<RectTransform>("List", content.transform);
            var select = content.AddComponent<LevelSelectScreen>();
            // The list starts with a null entry; a single button is expected, so that entry yields
            // none.
            Set(select, "_chapterData", new[] { null, chapter });
            Set(select, "_levelSelectButtonPrefab", template);
            Set(select, "_scrollMenuGO", list.gameObject);
            screen.gameObject.SetActive(true);
            fe.Start(screen);

            var picked = list.GetComponentsInChildren<LevelSelectMenuButtonController>().Single();
            // The button's label is the scene's _menuName.
            Assert.Equal("Locations/Mortuary", picked._normalText.text);
            // Selecting shows the selected content and starts loading the picked chapter's scene.
            picked.Select();
            Assert.True(picked.SelectedButtonContent.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameSceneName, 5));
            Assert.Equal(chapter, GameState.CurrentChapter);
            Assert.Equal(0, Faults);
        }

        [Fact]
        public void A10_LegacyStartMenuLoadsALevelByBuildIndexBehindTheLoadingScreen()
        {
            var root = Inactive("StartMenu");
            var menu = root.AddComponent<StartMenu>();
            menu.StartMenuPanel = Part<RectTransform>("StartPanel", root.transform).gameObject;
            menu.LevelSelectMenuPanel = Part<RectTransform>("LevelPanel", root.transform).gameObject;
            var loading = Inactive("LoadingScreen", root.transform);
            var loader = loading.AddComponent<SceneLoader>();
            var canvas = Inactive("Canvas", loading.transform);
            var texts = canvas.AddComponent<LoadingScreenBehaviour>();
            // One Text is shared as LoadingText by SceneLoader and LoadingScreenBehaviour.
            texts.LoadingText = loader.LoadingText = Part<Text>("LoadingText", canvas.transform);
            texts.LoadingFlavourText = Part<Text>("Flavour", canvas.transform);
            loader.LoadingCanvas = canvas;
            menu.LoadingScreen = loading;
            loading.SetActive(true);
            root.SetActive(true);
            EngineLoop.Run(0.1f);
            Assert.True(menu.StartMenuPanel.activeSelf);
            Assert.False(menu.LevelSelectMenuPanel.activeSelf);

            // StartButtonClicked switches to the level panel; LoadChapter3 then shows the loading
            // canvas.
            menu.StartButtonClicked();
            Assert.True(menu.LevelSelectMenuPanel.activeSelf);
            menu.LoadChapter3();
            Assert.True(canvas.activeSelf);
            Assert.True(texts.LoadingText.gameObject.activeSelf);
            // After 2 s the active scene is the one named Untitled; 1.5 s later it is the
            // NorwayExterior level by build index and the start menu is destroyed.
            EngineLoop.Run(2);
            Assert.Equal("Untitled", SceneManager.GetActiveScene().name);

            EngineLoop.Run(1.5f);
            Assert.Equal((int)ELevel.NorwayExterior, SceneManager.GetActiveScene().buildIndex);
            Assert.True(root == null);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- A11 language, A12 simple menus ----

        [Fact]
        public void A11_LocalisationManagerSwitchesToAKnownLanguageAndKeepsTheCurrentOneOtherwise()
        {
            var french = Set(Inactive("Localisation").AddComponent<LocalisationManager>(), "_language", "French");
            french.gameObject.SetActive(true);
            // One 0.1 s step lets the manager apply its language.
            EngineLoop.Step(0.1f);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);

            // An unknown language leaves the current French in place.
            Set(Inactive("Localisation").AddComponent<LocalisationManager>(), "_language", "Klingon").gameObject.SetActive(true);
            EngineLoop.Step(0.1f);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void A12_SimpleMenuKeepsOneButtonSelectedAndClearsItWhenShownAgain()
        {
            // With no parent the menu sits at the root of the scene and no FrontEndManager is
            // involved, so it is shown directly.
            var (screen, content) = Screen("Menu", null);
            var controller = screen.gameObject.AddComponent<MenuController>();
            var buttons = new MenuButtonController[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                var b = buttons[i] = Part<MenuButtonController>("Button" + i, content.transform);
                b.HoverButtonContent = Part<RectTransform>("Hover", b.transform).gameObject;
                b.SelectedButtonContent = Part<RectTransform>("Selected", b.transform).gameObject;
                b.NormalButtonContent = Part<RectTransform>("Normal", b.transform).gameObject;
                // Each button reports its click to the controller, which keeps a single selection.
                b.onClick.AddListener(() => controller.OnButtonPressed(b));
            }
            Set(controller, "_menuButtons", buttons);
            screen.gameObject.SetActive(true);
            screen.Show();

            ExecuteEvents.Execute(buttons[1].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.True(buttons[1].HoverButtonContent.activeSelf);
            Click(buttons[1]);
            Click(buttons[2]);
            // Clicking 1 then 2 leaves only 2 selected, and 1 is back on its normal content.
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsSelected));
            Assert.True(buttons[2].SelectedButtonContent.activeSelf);
            Assert.True(buttons[1].NormalButtonContent.activeSelf);
            ExecuteEvents.Execute(buttons[2].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            // Pointer exit does not clear the selection.
            Assert.True(buttons[2].SelectedButtonContent.activeSelf);

            // Hiding and showing again returns every button to normal and unselected.
            screen.Hide();
            screen.Show();
            Assert.All(buttons, b => Assert.True(b.NormalButtonContent.activeSelf && !b.IsSelected));
        }
    }
}
