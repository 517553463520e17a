/*
 * Tests, in xUnit on top of EngineTest, covering the save store, game state, scene loading and
 * setup, chapters, time of day, fades, achievements, HUD view state, per-scene lighting and the
 * debug overlay. Scenes are built from components added to inactive GameObjects, configured
 * through nested Set calls and only then woken, so their Awake code sees the configured fields.
 * Time moves only when a test calls EngineLoop.Run, Step or RunUntil, and EngineLoop.Reset plays
 * the start of a new run by clearing static state such as the sound recordings. A test that spans
 * two runs registers its catalogue assets again after the reset, and most tests end by checking
 * that nothing logged an exception or error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using fenlarix.rip;
using fenlarix.rip.savedata;
using fenlarix.rip.ui;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Area B: the save store, game state, scene flow, scene setup, chapters, time of day, fades,
    /// achievements, GUI view state, per-scene lighting and the debug overlay.
    /// </summary>
    public class AreaB_SaveStateScenesTests : EngineTest
    {
        // ---- scene building helpers ----

        /// <summary>A component on a new inactive GameObject, as a scene holds it before waking.</summary>
        private static T Part<T>(string name, Transform parent = null) where T : Component
            => Inactive(name, parent).AddComponent<T>();

        /// <summary>
        /// Activating the inactive GameObject is what lets the part's Awake and OnEnable run, which
        /// is why every field set before this call is already in place for them. The same part is
        /// returned so the call can wrap a chain of Set calls.
        /// </summary>
        private static T Wake<T>(T part) where T : Component
        {
            part.gameObject.SetActive(true);
            return part;
        }

        /// <summary>
        /// A named ScriptableObject as Unity loads an asset: its serialized arrays and lists are
        /// empty, not missing.
        /// </summary>
        private static new T Asset<T>(string name) where T : ScriptableObject
        {
            // Hides an inherited Asset helper. The fresh instance gets the name that lookups and
            // asserted names depend on.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            // Walks from T up to, but not including, ScriptableObject. DeclaredOnly visits each
            // level's own fields exactly once, including private ones that the public-instance
            // lookup of a subclass would miss.
            for (var type = typeof(T); type != typeof(ScriptableObject); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(asset) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        // Only null fields that are public or marked SerializeField are filled:
                        // arrays become zero-length arrays of their element type and List<> fields
                        // become new empty lists. For example, a null serialized int[] becomes
                        // int[0]. Other collection types and other null fields stay null.
                        if (field.FieldType.IsArray) field.SetValue(asset, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                        else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(asset, Activator.CreateInstance(field.FieldType));
                    }
            return asset;
        }

        /// <summary>
        /// A fixed Guid rather than a new one, so the chapter written into a save by one run is
        /// found under the same id after EngineLoop.Reset.
        /// </summary>
        private const string ChapterGuid = "0b7e1c2d3f4a4b5c8d9e0f1a2b3c4d01";

        /// <summary>
        /// The chapter and times of day as the entity catalogue asset lists them (by fixed Guids, so
        /// a save written by one run resolves in the next).
        /// </summary>
        private static (ChapterDataSO chapter, TimeOfDaySO dusk, TimeOfDaySO night) CatalogueAssets(string sceneName = null)
        {
            // Each call makes new asset objects. After a reset the tests call it again and then
            // expect GameState to resolve the saved Guids to these new objects, as the Assert.Same
            // checks show.
            var chapter = Asset<ChapterDataSO>("Chapter1");
            var dusk = Asset<TimeOfDaySO>("Dusk");
            var night = Asset<TimeOfDaySO>("Night");
            // Entries are appended to the catalogue's lists. Dusk and night each get their own
            // fixed Guid, next to the chapter's.
            EntityCatalogueSO data = EntityCatalogue.Instance.Data;
            data.chapterList.Add(new ChapterDataSOData { GuidAsString = ChapterGuid, chapter = chapter, name = chapter.name });
            data.timeOfDayList.Add(new TimeOfDaySOData { GuidAsString = "0b7e1c2d3f4a4b5c8d9e0f1a2b3c4d02", timeOfDay = dusk, name = dusk.name });
            data.timeOfDayList.Add(new TimeOfDaySOData { GuidAsString = "0b7e1c2d3f4a4b5c8d9e0f1a2b3c4d03", timeOfDay = night, name = night.name });
            // With a scene name, the chapter's _baseLevel becomes a SceneDataSO for that scene
            // with night as its time of day. B5 relies on this when it expects night as soon as
            // the chapter is triggered.
            if (sceneName != null)
                Set(chapter, "_baseLevel", Set(Set(Asset<SceneDataSO>(sceneName), "_sceneName", sceneName), "_timeOfDay", night));
            return (chapter, dusk, night);
        }

        /// <summary>
        /// The binary save sits under Application.dataPath. B1 also reads the sibling .txt file,
        /// got through ChangeExtension, whose readable lines take the form "guid: json".
        /// </summary>
        private static string SaveFile => Path.Combine(Application.dataPath, "save_data.bin");

        /// <summary>Plays Unity's loader: when the named scene loads, builds its content in it.</summary>
        private static void OnSceneLoaded(string sceneName, Action build)
        {
            // Declared as null first so that the lambda can refer to itself and unsubscribe.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> handler = null;
            handler = (scene, mode) =>
            {
                // Loads of other scenes are ignored. Unsubscribing on the first match means the
                // content is built exactly once, even if the same scene loads again later.
                if (scene.name != sceneName) return;
                SceneManager.sceneLoaded -= handler;
                // The loaded scene is made active while build runs, so that new GameObjects are
                // created in it rather than in the caller's scene. The previous active scene is
                // then restored, leaving the loader's own choice of active scene untouched.
                Scene previous = SceneManager.GetActiveScene();
                SceneManager.SetActiveScene(scene);
                build();
                SceneManager.SetActiveScene(previous);
            };
            SceneManager.sceneLoaded += handler;
        }

        // ---- B1 save store ----

        [Fact]
        public void B1_SavedEntriesAreReadBackByTheNextRun()
        {
            // With autoSave the entry is written to disk at once. The assertions check both the
            // binary file and the readable text copy.
            var id = Guid.NewGuid();
            SaveDataManager.Instance.AddJsonData(id, "{\"clues\":3}", autoSave: true);

            Assert.True(File.Exists(SaveFile));
            Assert.Contains(id + ": {\"clues\":3}", File.ReadAllText(Path.ChangeExtension(SaveFile, ".txt")));
            // After the reset the entry is no longer in memory, but SaveGameExists still finds the
            // file, so the two are separate.
            EngineLoop.Reset();
            Assert.True(SaveDataManager.SaveGameExists());
            Assert.False(SaveDataManager.Instance.GetJsonData(id, out _));

            // Reading the file is what brings the entry back; the reset alone does not.
            SaveDataManager.Instance.ReadSaveData();

            Assert.True(SaveDataManager.Instance.GetJsonData(id, out string json));
            Assert.Equal("{\"clues\":3}", json);
            // Exceptions and error logs are counted by EngineLoop, so a sum of zero means the
            // whole flow ran without either.
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B1_TheNextRunContinuesWithTheSavedChapterSceneStoryVariablesAndParty()
        {
            // Sets up the state a save should carry: chapter, scene, time-of-day stack, an ink
            // variable and an entity placed at (3,0,4) and registered with ActorList.
            var (chapter, dusk, _) = CatalogueAssets();
            GameState.CurrentChapter = chapter;
            GameState.CurrentScene = "Docks";
            GameState.CurrentTimeOfDayStack = new[] { dusk };
            var story = new Ink.Runtime.Story("VAR metChemist = 0\nHello.\n");
            StoryStateController.Instance.InitStory(story);
            StoryStateController.SetVariableState(story, "metChemist", 1);
            // The mic must be registered with ActorList after being instantiated for its position
            // to be part of what Save writes.
            var mic = Resources.Load<EntitySO>("ESO_BoomMic");
            mic.Instantiate(new Vector3(3f, 0f, 4f), Quaternion.identity, null);
            ActorList.Instance.AddEntity(mic);
            SaveDataManager.Instance.Save();

            // A new run: the catalogue and the mic asset are loaded again, so the assertions below
            // compare against these new objects.
            EngineLoop.Reset();
            (chapter, dusk, _) = CatalogueAssets();
            // In the reloaded Docks scene the mic is instantiated at its default place. The saved
            // position (3,0,4) is expected to be applied over it, as the assertion below checks.
            mic = Resources.Load<EntitySO>("ESO_BoomMic");
            OnSceneLoaded("Docks", () =>
            {
                mic.Instantiate();
                new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            });
            // The chapter and scene passed here are a default chapter and the front end, yet the
            // test expects the saved Docks scene and chapter to win over them.
            SaveDataManager.LoadSaveGame(Asset<ChapterDataSO>("DefaultChapter"), "FrontEndScene", null);
            // RunUntil gives up and returns false once 5 seconds of loop time pass without the
            // scene launching.
            Assert.True(EngineLoop.RunUntil(() => Singleton<StageCoordinator>.Instance.SceneLaunched, 5f));

            Assert.Equal("Docks", SceneManager.GetActiveScene().name);
            Assert.Same(chapter, GameState.CurrentChapter);
            Assert.Same(dusk, Singleton<StageCoordinator>.Instance.TimeOfDay);
            Assert.True(StoryStateController.Instance.QueryVariableState("metChemist", StoryStateController.QueryType.IsTrue, 0));
            Assert.True(mic.Instance);
            Assert.Equal(new Vector3(3f, 0f, 4f), mic.Root.transform.position);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B1_CleaningTheSaveDeletesItsFilesAndForgetsTheGameState()
        {
            // Setting the chapter alone is expected to leave a save on disk, which is why
            // SaveGameExists is already true before the clean.
            var (chapter, _, _) = CatalogueAssets();
            GameState.CurrentChapter = chapter;
            Assert.True(SaveDataManager.SaveGameExists());

            // The clean is expected to remove both files and to reset the game state, with
            // CurrentChapter back to null.
            SaveDataManager.Instance.CleanSaveData();

            Assert.False(SaveDataManager.SaveGameExists());
            Assert.False(File.Exists(Path.ChangeExtension(SaveFile, ".txt")));
            Assert.Null(GameState.CurrentChapter);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B1_SavesStayOffWhilePlayerPrefsOrAnInhibitTriggerableTurnThemOff()
        {
            // A PlayerPrefs flag equal to SaveDataManager.TRUE blocks even an autoSave write.
            PlayerPrefs.SetInt(SaveDataManager.DISABLE_SAVES, SaveDataManager.TRUE);
            SaveDataManager.Instance.AddJsonData(Guid.NewGuid(), "{}", autoSave: true);
            Assert.False(File.Exists(SaveFile));
            Assert.False(SaveDataManager.SaveGameExists());

            // Deleting the key lifts that block, so the next refusal can only come from the
            // inhibit triggerable.
            PlayerPrefs.DeleteKey(SaveDataManager.DISABLE_SAVES);
            // The Allow part is never given a value through Set, so its inhibit field keeps its
            // default; the test expects triggering it to let saves through again.
            var inhibit = Wake(Set(Part<InhibitSavesTriggerable>("Inhibit"), "inhibit", true));
            var allow = Wake(Part<InhibitSavesTriggerable>("Allow"));
            Triggerable.TriggerEvents(new List<MonoBehaviour> { inhibit });
            SaveDataManager.Instance.Save();
            Assert.False(File.Exists(SaveFile));

            Triggerable.TriggerEvents(new List<MonoBehaviour> { allow });
            SaveDataManager.Instance.Save();
            Assert.True(SaveDataManager.SaveGameExists());
        }

        // ---- B2 game state ----

        [Fact]
        public void B2_GameStateSetInOneRunIsRestoredInTheNext()
        {
            // A two-entry stack with night first, to check that the stack order survives a save
            // and reload.
            var (chapter, dusk, night) = CatalogueAssets();
            GameState.CurrentChapter = chapter;
            GameState.CurrentScene = "Docks";
            GameState.CurrentTimeOfDayStack = new[] { night, dusk };
            // Completing the game is expected to save, so GameComplete and the fields set above
            // are found after the reset.
            Wake(Part<CompleteGameTriggerable>("End")).CompleteGame();

            // CatalogueAssets runs again so the saved Guids resolve. Names are compared below
            // because the asset objects are new.
            EngineLoop.Reset();
            CatalogueAssets();
            Assert.True(GameState.GameComplete);

            Assert.Equal("Chapter1", GameState.CurrentChapter.name);
            Assert.Equal("Docks", GameState.CurrentScene);
            Assert.Equal(new[] { "Night", "Dusk" }, Array.ConvertAll(GameState.CurrentTimeOfDayStack, t => t.name));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B2_AnInvalidStateIsRepairedFromTheFirstMappedInteractionThatHasSaveData()
        {
            // No chapter is set before GameState.LoadGameStateData runs, which is the state that
            // needs repairing here.
            var (chapter, dusk, night) = CatalogueAssets();
            var played = Asset<InteractionSO>("MeetTheChemist");
            Set(played, "id", Set(new EntityID(), "guidAsString", "0b7e1c2d3f4a4b5c8d9e0f1a2b3c4d10"));
            var restore = Asset<GameStateRestoreSO>("GameStateRestoreSO");
            var notPlayed = Set(Asset<InteractionSO>("NotPlayed"), "id", Set(new EntityID(), "guidAsString", "0b7e1c2d3f4a4b5c8d9e0f1a2b3c4d11"));
            // The unplayed interaction's mapping comes first in the list. The expected chapter is
            // the one from the second mapping, the only interaction with save data.
            restore.InteractionToChapterMapping.Add(new InteractionToChapterMapping
                { interactionSO = notPlayed, chapterTimeOfDay = new ChapterTimeOfDay { chapter = Asset<ChapterDataSO>("Chapter9"), timeOfDayStack = new[] { night } } });
            restore.InteractionToChapterMapping.Add(new InteractionToChapterMapping
                { interactionSO = played, chapterTimeOfDay = new ChapterTimeOfDay { chapter = chapter, timeOfDayStack = new[] { dusk } } });
            Set(restore, "chemistTimeOfDayDefault", night);
            // The restore asset is put into the private static field that GameStateRestoreSO
            // reads, since the test has no file to load it from.
            typeof(GameStateRestoreSO).GetField("index", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, restore);
            // Only the played interaction has an entry in the save store, which is what makes its
            // mapping the one chosen.
            SaveDataManager.Instance.AddJsonData(played.Guid, "{}");
            GameState.CurrentScene = "Chemist";

            GameState.LoadGameStateData();

            Assert.Same(chapter, GameState.CurrentChapter);
            // Dusk comes from the chosen mapping, and night, the chemist default, is expected to
            // follow it because the current scene is Chemist.
            Assert.Equal(new[] { dusk, night }, GameState.CurrentTimeOfDayStack);
        }

        [Fact]
        public void B2_AnInvalidChemistStateWithNoMappedSaveAndNoTimeOfDayTakesTheChemistDefault()
        {
            var (_, _, night) = CatalogueAssets();
            var restore = Set(Asset<GameStateRestoreSO>("GameStateRestoreSO"), "chemistTimeOfDayDefault", night);
            typeof(GameStateRestoreSO).GetField("index", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, restore);
            GameState.CurrentScene = "Chemist";

            GameState.LoadGameStateData();

            // With neither a mapped save nor a stack, the stack is expected to be the chemist
            // default alone.
            Assert.Equal(new[] { night }, GameState.CurrentTimeOfDayStack);
        }

        [Fact]
        public void B2_PausingStopsTimeAndPausesWwiseUnlessABlockerHoldsIt()
        {
            // While a blocker holds pausing, setting Paused is expected to be ignored, leaving
            // timeScale at 1.
            var blocker = new GameObject("Cutscene");

            GameState.BlockPausing(blocker, true);
            GameState.Paused = true;
            Assert.False(GameState.Paused);
            Assert.Equal(1f, Time.timeScale);

            // Once released, pausing sets timeScale to 0 and posts a pause event that
            // AkSoundEngine records. Unpausing posts a resume event.
            GameState.BlockPausing(blocker, false);
            GameState.Paused = true;
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("Pause_All_Fenlarix_Rip", AkSoundEngine.PostedEvents);

            GameState.Paused = false;
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Resume_All_Fenlarix_Rip", AkSoundEngine.PostedEvents);

            // A blocker destroyed without unblocking is released once CanPause is read.
            var menu = new GameObject("MainMenu");
            // Destroy takes effect at the end of a frame, hence the Step. Reading CanPause is then
            // expected to drop the dead blocker instead of leaving pausing blocked for good.
            GameState.BlockPausing(menu, true);
            UnityEngine.Object.Destroy(menu);
            EngineLoop.Step(0.02f);
            Assert.True(GameState.CanPause);
            GameState.Paused = true;
            Assert.Equal(0f, Time.timeScale);
        }

        // ---- B3 scene loading, B4 scene setup ----

        /// <summary>A scene part that notes each setup phase StageCoordinator runs on it.</summary>
        private sealed class SetupProbe : MonoBehaviour, ISceneSetup
        {
            /// <summary>
            /// Each phase call appends "Phase Priority" to a list shared by every probe in a test.
            /// A probe registers in Awake, so only when its GameObject is activated. onAwake lets a
            /// test act inside the Awake phase.
            /// </summary>
            public SceneSetupPriority priority;
            public List<string> calls;
            public Action onAwake;
            SceneSetupPriority ISceneSetup.Priority => priority;
            private void Awake() => ((ISceneSetup)this).Register();
            void ISceneSetup.Register() => StageCoordinator.Instance.RegisterSceneSetupInterface(this);
            void ISceneSetup.Unregister() => StageCoordinator.Instance.UnregisterSceneSetupInterface(this);
            void ISceneSetup.OnSceneBeacon() => calls.Add("Beacon " + priority);
            void ISceneSetup.OnAwake() { calls.Add("Awake " + priority); onAwake?.Invoke(); }
            void ISceneSetup.OnInitialise() => calls.Add("Initialise " + priority);
            void ISceneSetup.OnStart() => calls.Add("Start " + priority);
            void ISceneSetup.OnSceneSetupComplete() => calls.Add("Complete " + priority);
        }

        [Fact]
        public void B3_ARequestedSceneLoadFadesOutThenSwapsInTheSceneAndMakesItActive()
        {
            // This prop lives in the scene that is current before the load. An exclusive load is
            // expected to remove it.
            var frontEndProp = new GameObject("FrontEndProp");
            SceneLoaderAdditive loader = SceneLoaderAdditive.Instance;
            // A short run first, so the loader is set up before the request.
            EngineLoop.Run(0.1f);

            loader.RequestSceneLoad("Docks", "DockSpawn", true, FadeOut.FadeType.OutToBlack);
            // The request is asynchronous and not finished right away. After a second the overlay
            // is mid-fade and the old prop still exists, so the fade-out comes before the swap.
            Assert.False(loader.HasFinishedProcessing);
            EngineLoop.Run(1f);
            Assert.InRange(Curtain.overlay.alpha, 0.5f, 0.9f);
            Assert.True(frontEndProp);

            Assert.True(EngineLoop.RunUntil(() => loader.GetStatus("Docks") == SceneLoadStatus.eSLS_Loaded, 2f));
            // One more frame after the loaded status is needed before the active scene and
            // GameState.CurrentScene show Docks.
            EngineLoop.Step(0.02f);

            Assert.Equal("Docks", SceneManager.GetActiveScene().name);
            // Base stays loaded next to Docks, and the overlay stays fully black because scene
            // setup has not faded it in.
            Assert.True(SceneManager.GetSceneByName("Base").isLoaded);
            Assert.False(frontEndProp);
            Assert.Equal(1f, Curtain.overlay.alpha);
            Assert.Equal("Docks", GameState.CurrentScene);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B4_OnTheSceneBeaconEverySetupRunsItsPhasesInPriorityOrderThenTheSceneFadesIn()
        {
            // Probes are created in the order Default, CharacterRoster, TimeOfDay, but the
            // expected order below is CharacterRoster, TimeOfDay, Default. The order therefore
            // comes from priority, not from registration.
            var calls = new List<string>();
            OnSceneLoaded("Docks", () =>
            {
                foreach (var priority in new[] { SceneSetupPriority.Default, SceneSetupPriority.CharacterRoster, SceneSetupPriority.TimeOfDay })
                {
                    var probe = Inactive(priority.ToString()).AddComponent<SetupProbe>();
                    probe.priority = priority; probe.calls = calls;
                    probe.gameObject.SetActive(true);
                }
                new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            });
            SceneLoaderAdditive.Instance.RequestSceneLoad("Docks", "", true, FadeOut.FadeType.OutToBlack);
            // Pausing is expected to be blocked while setup is under way.
            Assert.True(EngineLoop.RunUntil(() => calls.Contains("Beacon Default"), 3f));
            Assert.False(GameState.CanPause);

            EngineLoop.Run(0.1f);
            var order = new List<string>();
            // The expected list has each phase run across all setups before the next phase starts:
            // 5 phases times 3 priorities gives 15 entries.
            foreach (var phase in new[] { "Beacon", "Awake", "Initialise", "Start", "Complete" })
                foreach (var priority in new[] { "CharacterRoster", "TimeOfDay", "Default" }) order.Add(phase + " " + priority);
            Assert.Equal(order, calls.GetRange(calls.IndexOf("Beacon CharacterRoster"), order.Count));

            Assert.True(EngineLoop.RunUntil(() => Singleton<StageCoordinator>.Instance.SceneLaunched, 2f));
            Assert.True(GameState.CanPause);
            // Pausing is allowed again once the scene launches, and the fade then runs to alpha 0.
            Assert.True(EngineLoop.RunUntil(() => Curtain.overlay.alpha <= 0f, 2f));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B4_ASetupRegisteredDuringTheBeaconPassJoinsItsLaterPhasesAndNoEarlierSetupRunsTwice()
        {
            // The early setup creates a second setup while its own Awake phase runs, after the
            // Beacon pass.
            var calls = new List<string>();
            OnSceneLoaded("Docks", () =>
            {
                var early = Inactive("Default").AddComponent<SetupProbe>();
                early.priority = SceneSetupPriority.Default; early.calls = calls;
                early.onAwake = () =>
                {
                    // The guard makes sure the late setup is added only once the Beacon pass is
                    // done and only if TimeOfDay has not yet been awoken.
                    if (!calls.Contains("Beacon Default") || calls.Contains("Awake TimeOfDay")) return;
                    var late = Inactive("TimeOfDay").AddComponent<SetupProbe>();
                    late.priority = SceneSetupPriority.TimeOfDay; late.calls = calls;
                    late.gameObject.SetActive(true);
                };
                early.gameObject.SetActive(true);
                new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            });
            SceneLoaderAdditive.Instance.RequestSceneLoad("Docks", "", true, FadeOut.FadeType.OutToBlack);
            Assert.True(EngineLoop.RunUntil(() => Singleton<StageCoordinator>.Instance.SceneLaunched, 5f));

            // Expected: the late setup catches up with Beacon, Awake and Initialise after the
            // early setup's Initialise. From Start on, the two run together with TimeOfDay before
            // Default, and each entry appears once.
            var order = new List<string> { "Beacon Default", "Awake Default", "Initialise Default", "Beacon TimeOfDay", "Awake TimeOfDay",
                "Initialise TimeOfDay", "Start TimeOfDay", "Start Default", "Complete TimeOfDay", "Complete Default" };
            Assert.Equal(order, calls.GetRange(calls.IndexOf("Beacon Default"), order.Count));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B4_TheSceneWaitsToLaunchWhileAnObjectReportsItselfPending()
        {
            var loading = new GameObject("StreamingProp");
            OnSceneLoaded("Docks", () =>
            {
                // Marking the object as not yet ready holds the launch. Four seconds later the
                // scene has still not launched.
                Singleton<StageCoordinator>.Instance.Pending(loading, false);
                new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            });
            SceneLoaderAdditive.Instance.RequestSceneLoad("Docks", "", true, FadeOut.FadeType.OutToBlack);
            EngineLoop.Run(4f);
            Assert.False(Singleton<StageCoordinator>.Instance.SceneLaunched);

            // Reporting the object ready again lets the launch go ahead within 2 seconds.
            Singleton<StageCoordinator>.Instance.Pending(loading, true);
            Assert.True(EngineLoop.RunUntil(() => Singleton<StageCoordinator>.Instance.SceneLaunched, 2f));
        }

        [Fact]
        public void B3_AnExclusiveTransitionEndsAsSoonAsItHasRequestedItsScene()
        {
            // Apart from the scene name, the SceneLoadData keeps its default fields, unlike the
            // Cellar test below, which sets levelIsExclusive to false.
            var door = Part<LevelTransitionAdditive>("ToDocks");
            door.startOn = InteractionTrigger.StartOnUI;
            door.scenesToLoad = new[] { new SceneLoadData { sceneToLoad = "Docks" } };
            Wake(door);
            bool ended = false;
            ((IInteraction)door).OnInteractionEnded += _ => ended = true;

            // OnUISelect returning false, with the ended event already raised and Running false,
            // means the interaction ends right after its request, while the scene keeps loading
            // afterwards.
            Assert.False(((IInteraction)door).OnUISelect());
            Assert.True(ended);
            Assert.False(((IInteraction)door).Running);
            Assert.True(EngineLoop.RunUntil(() => SceneLoaderAdditive.Instance.GetStatus("Docks") == SceneLoadStatus.eSLS_Loaded, 3f));
        }

        [Fact]
        public void B3_ATransitionInteractionLoadsAnAdditiveSceneAndAnUnloadInteractionRemovesIt()
        {
            // A non-exclusive load with no fade. OnUISelect returns true, and the interaction ends
            // only once the load is done.
            var door = Part<LevelTransitionAdditive>("ToCellar");
            door.startOn = InteractionTrigger.StartOnUI;
            door.scenesToLoad = new[] { new SceneLoadData { sceneToLoad = "Cellar", levelIsExclusive = false, fadeStyle = FadeOut.FadeType.None } };
            Wake(door);
            bool entered = false;
            ((IInteraction)door).OnInteractionEnded += _ => entered = true;

            Assert.True(((IInteraction)door).OnUISelect());
            Assert.True(EngineLoop.RunUntil(() => entered, 2f));
            Assert.True(SceneManager.GetSceneByName("Cellar").isLoaded);
            // The additive scene is loaded but not made active: scene 0 stays the active one.
            Assert.Equal(SceneManager.GetSceneAt(0), SceneManager.GetActiveScene());

            // LevelUnload and its Interaction wrapper refer to each other, so both links are set
            // before the part is woken.
            var exit = Set(Part<LevelUnload>("LeaveCellar"), "sceneToUnload", "Cellar");
            var wrapper = exit.gameObject.AddComponent<Interaction>();
            wrapper.interaction = exit;
            Set(exit, "wrapper", wrapper);
            Wake(exit);
            bool left = false;
            ((IInteraction)exit).OnInteractionEnded += _ => left = true;

            // The unload is expected to end within a second and to leave the Cellar status as
            // eSLS_Removed.
            Assert.True(((IInteraction)exit).OnAutoStart());
            Assert.True(EngineLoop.RunUntil(() => left, 1f));
            Assert.False(SceneManager.GetSceneByName("Cellar").isLoaded);
            Assert.Equal(SceneLoadStatus.eSLS_Removed, SceneLoaderAdditive.Instance.GetStatus("Cellar"));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B3_TheDeprecatedLevelTransitionShowsTheLoadingCanvasThenReplacesEveryScene()
        {
#pragma warning disable CS0618 // the deprecated parts are the subject here
            // The loading canvas is an inactive child with a Text on it, so the loader can show it
            // only when needed.
            var loader = Part<SceneLoader>("SceneLoader");
            loader.LoadingCanvas = Inactive("LoadingCanvas", loader.transform);
            loader.LoadingText = loader.LoadingCanvas.AddComponent<Text>();
            var door = Part<LevelTransition>("ToDocks");
            door.LevelToLoad = ELevel.Docks;
            Wake(loader); Wake(door);
            // One frame after waking, so both parts have started before the door is used.
            EngineLoop.Step(0.02f);

            // OnTargetReached starts the transition. After one second the loading canvas is
            // expected to show.
            Assert.True(((IInteraction)door).OnTargetReached(null));
            EngineLoop.Run(1f);
            Assert.True(loader.LoadingCanvas.activeInHierarchy);

            // After 2.2 more seconds the build index of the active scene equals the ELevel value,
            // only one scene is loaded, and the door has gone with the replaced scene.
            EngineLoop.Run(2.2f);
            Assert.Equal((int)ELevel.Docks, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.False(door);
            Assert.Equal(0, EngineLoop.ExceptionCount);
#pragma warning restore CS0618
        }

        // ---- B5 chapters ----

        /// <summary>
        /// A scene's chapter selector and the chapter's intro interaction, which unlocks the given
        /// achievement when it starts.
        /// </summary>
        private static void ChapterIntroScene(ChapterDataSO chapter, string achievement)
        {
            // The selector collection links the chapter to its intro interaction, which is how the
            // selector finds what to start.
            var intro = Asset<InteractionSO>(chapter.name + "Intro");
            var selection = Asset<ChapterSelectorCollectionSO>("ChapterSelection");
            selection.Items = new List<ChapterSelectorData> { new ChapterSelectorData { Chapter = chapter, Interaction = intro } };
            // The manager stays inactive while its child is set up, so the child's components wake
            // only when the manager does.
            var manager = Part<InteractionManager>("Interactions");
            // The intro's triggerable starts only on a custom start, and its target unlocks the
            // given achievement. The wrapper connects it to the intro asset in both directions.
            var introObject = Inactive("Intro", manager.transform);
            introObject.AddComponent<InteractableObject>();
            var triggerable = introObject.AddComponent<TriggerableInteraction>();
            triggerable.startOn = InteractionTrigger.CustomStart;
            triggerable.SetObjectToTrigger(Set(introObject.AddComponent<AchievementTriggerable>(), "achievementTag", achievement));
            var wrapper = introObject.AddComponent<Interaction>();
            wrapper.interaction = triggerable;
            wrapper.InteractionSo = intro;
            Set(triggerable, "wrapper", wrapper);
            // The child is marked active here, but its parent is still inactive, so it does not
            // wake yet.
            introObject.SetActive(true);
            // Waking the manager also wakes the intro. The selector is woken last, once the
            // interaction exists.
            Wake(manager);
            Wake(Set(Part<ChapterSelector>("ChapterSelector"), "chapterSelectorCollectionSO", selection));
        }

        [Fact]
        public void B5_AChapterTriggerableLoadsItsChapterAndSceneWhoseSelectorStartsTheChapterIntro()
        {
            // The chapter's base level is Docks at night, taken from CatalogueAssets.
            var (chapter, _, night) = CatalogueAssets("Docks");
            OnSceneLoaded("Docks", () =>
            {
                ChapterIntroScene(chapter, "ACH_CHAPTER_TWO");
                new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            });
            // loadScene makes the chapter trigger load its base level. triggerUpdateAtLevelLoad is
            // switched off so the trigger acts only when triggered.
            var chapterTrigger = Wake(Set(Set(Set(Part<Chapter>("StartChapter2"), "chapter", chapter), "loadScene", true), "triggerUpdateAtLevelLoad", false));

            Triggerable.TriggerEvents(new List<MonoBehaviour> { chapterTrigger });

            // The chapter and the base level's time of day are expected to be set as soon as the
            // trigger fires, before any frame runs.
            Assert.Same(chapter, GameState.CurrentChapter);
            Assert.Same(night, Singleton<StageCoordinator>.Instance.TimeOfDay);
            Assert.True(EngineLoop.RunUntil(() => Singleton<StageCoordinator>.Instance.SceneLaunched, 5f));
            Assert.Equal("Docks", SceneManager.GetActiveScene().name);
            // GetAchievement returns whether the lookup succeeded and puts the unlocked flag in
            // its out parameter, so both must be true.
            Assert.True(SteamUserStats.GetAchievement("ACH_CHAPTER_TWO", out bool started) && started);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B5_AChapterChangeInTheSceneStartsTheNewChaptersIntro()
        {
            var (chapter, _, _) = CatalogueAssets();
            ChapterIntroScene(chapter, "ACH_CHAPTER_ONE");
            EngineLoop.Run(0.1f);
            // The lookup is expected to fail before any unlock, showing that the intro has not
            // started yet.
            Assert.False(SteamUserStats.GetAchievement("ACH_CHAPTER_ONE", out _));

            // Without loadScene, changing the chapter in the current scene is expected to start
            // its intro at once.
            var chapterTrigger = Wake(Set(Set(Part<Chapter>("StartChapter1"), "chapter", chapter), "triggerUpdateAtLevelLoad", false));
            Triggerable.TriggerEvents(new List<MonoBehaviour> { chapterTrigger });

            Assert.Same(chapter, GameState.CurrentChapter);
            Assert.True(SteamUserStats.GetAchievement("ACH_CHAPTER_ONE", out bool started) && started);
        }

        // ---- B6 time of day ----

        [Fact]
        public void B6_PushingAndPoppingTheTimeOfDaySwitchesTheSceneAudioLightsAndBackdrop()
        {
            // The night asset carries a prefab whose AkState sets the TimeOfDay state to Night,
            // which AkSoundEngine.States records.
            var (_, dusk, night) = CatalogueAssets();
            var akNight = Inactive("AkNight").AddComponent<AkState>();
            akNight.stateGroup = "TimeOfDay"; akNight.state = "Night";
            Set(night, "AkTimeOfDayPrefab", akNight.gameObject);
            // Dusk is the starting base, so the stack below starts as dusk alone.
            Singleton<StageCoordinator>.Instance.SetTimeOfDay(dusk, false);

            var timeOfDay = Part<TimeOfDay>("TimeOfDay");
            var bell = Set(Part<AchievementTriggerable>("NightBell"), "achievementTag", "ACH_NIGHT_FALLS");
            // Only the night entry has events to trigger, so the bell rings on entering night and
            // not on dusk.
            Set(timeOfDay, "collection", new List<TimeOfDayData> { new TimeOfDayData { timeOfDay = dusk },
                new TimeOfDayData { timeOfDay = night, triggerEventsOnStart = new List<MonoBehaviour> { bell } } });
            // The lantern is a child of a night-only part. With dusk current it is expected to be
            // switched off after the first frames.
            var lanterns = Set(Part<TimeOfDaySpecific>("NightOnly"), "timeOfDay", night);
            var lantern = Inactive("Lantern", lanterns.transform);
            lantern.SetActive(true);
            var backdrop = Part<SetupEnvironmentMaterial_TimeOfDay>("Backdrop");
            var nightMaterial = new Material(Shader.Find("Standard")) { name = "NightSky" };
            Set(backdrop, "collection", new List<SetupEnvironmentMaterial_TimeOfDay.TimeOfDayMaterial>
                { new SetupEnvironmentMaterial_TimeOfDay.TimeOfDayMaterial { Key = night, Value = nightMaterial } });
            var wall = Inactive("Wall", backdrop.transform).AddComponent<MeshRenderer>();
            // Two empty material slots. Both are expected to be replaced by the night material.
            wall.sharedMaterials = new Material[2];
            wall.gameObject.SetActive(true);
            var push = Set(Set(Set(Part<TimeOfDayTriggerable>("Nightfall"), "timeOfDay", night), "pushState", true), "applyOnTrigger", true);
            // A pop without a timeOfDay removes the top entry and goes back to the one below it.
            var pop = Set(Set(Part<TimeOfDayTriggerable>("Daybreak"), "popState", true), "applyOnTrigger", true);
            Wake(bell); Wake(timeOfDay); Wake(lanterns); Wake(backdrop); Wake(push); Wake(pop);
            // This run lets the parts apply dusk before the push.
            EngineLoop.Run(0.1f);
            Assert.False(lantern.activeSelf);

            Triggerable.TriggerEvents(new List<MonoBehaviour> { push });
            EngineLoop.Run(0.1f);

            Assert.Equal(new[] { dusk, night }, GameState.CurrentTimeOfDayStack);
            Assert.Equal("Night", AkSoundEngine.States["TimeOfDay"]);
            Assert.True(SteamUserStats.GetAchievement("ACH_NIGHT_FALLS", out bool rang) && rang);
            Assert.True(lantern.activeSelf);
            // Every slot of the wall gets the night material, not just the first.
            Assert.Equal(new[] { nightMaterial, nightMaterial }, wall.sharedMaterials);

            Triggerable.TriggerEvents(new List<MonoBehaviour> { pop });
            EngineLoop.Run(0.1f);

            Assert.Same(dusk, Singleton<StageCoordinator>.Instance.TimeOfDay);
            Assert.Equal(new[] { dusk }, GameState.CurrentTimeOfDayStack);
            Assert.False(lantern.activeSelf);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void B6_TheTimeOfDayPushedInOneRunIsOnTopWhenTheNextRunContinues()
        {
            // The push in the first run is expected to be saved without an explicit Save call.
            var (chapter, dusk, night) = CatalogueAssets();
            GameState.CurrentChapter = chapter;
            GameState.CurrentScene = "Docks";
            // Dusk is set as the starting base, so the push below has something to go on top of.
            Singleton<StageCoordinator>.Instance.SetTimeOfDay(dusk, false);
            var push = Wake(Set(Set(Part<TimeOfDayTriggerable>("Nightfall"), "timeOfDay", night), "pushState", true));
            Triggerable.TriggerEvents(new List<MonoBehaviour> { push });

            EngineLoop.Reset();
            (chapter, dusk, night) = CatalogueAssets();
            // Dusk is passed in, but the saved stack has night on top, and the test expects that
            // saved top to win, with no frame run.
            SaveDataManager.LoadSaveGame(chapter, "Docks", dusk);

            Assert.Same(night, Singleton<StageCoordinator>.Instance.TimeOfDay);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- B7 fades ----

        private static FadeOutData Curtain => UnityEngine.Object.FindObjectOfType<FadeOutData>();

        [Fact]
        public void B7_FadeTriggerFadesToItsBackdropHoldsAndFadesBackIn()
        {
            // White backdrop, 0.5 s to fade out, 0.5 s held and 0.5 s to fade in.
            var trigger = Set(Set(Part<FadeTrigger>("Flash"), "fadeBackdrop", FadeOut.FadeoutBG.White), "fadeOutTime", 0.5f);
            Set(Set(trigger, "curtainDownTime", 0.5f), "fadeInTime", 0.5f);
            Wake(trigger);

            Triggerable.TriggerEvents(new List<MonoBehaviour> { trigger });

            // The curtain object may not exist before the fade creates it, hence the Curtain &&
            // check in the condition.
            Assert.True(EngineLoop.RunUntil(() => Curtain && Curtain.overlay.alpha >= 1f, 1f));
            // Only the third backdrop, the one chosen for white, is visible.
            Assert.Equal(new[] { 0f, 0f, 1f }, Array.ConvertAll(Curtain.backdrops, b => b.alpha));
            // Black is reached at about 0.5 s, and 0.4 s later is still inside the 0.5 s hold, so
            // alpha stays 1 and the fade still counts as running.
            EngineLoop.Run(0.4f);
            Assert.Equal(1f, Curtain.overlay.alpha);
            Assert.True(FadeOut.Instance.IsFading());
            Assert.True(EngineLoop.RunUntil(() => Curtain.overlay.alpha <= 0f, 1f));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B7_TheLoadingFadeHoldsBlackWithItsLoadingItemsUntilUnlocked()
        {
            // The loading fade stops counting as fading once black is reached, but stays black
            // with its loading items shown.
            FadeOut fade = FadeOut.Instance;
            fade.TriggerLoadingFade(FadeOut.FadeType.OutToBlack);
            Assert.True(EngineLoop.RunUntil(() => Curtain && Curtain.overlay.alpha >= 1f, 2f));
            EngineLoop.Run(0.1f);
            Assert.False(fade.IsFading());
            Assert.Equal(1f, Curtain.loadingItems.alpha);

            // A 0.5 s fade-in requested during the hold is expected to leave alpha at 1 a full
            // second later.
            fade.TriggerFadeIn(0.5f);
            EngineLoop.Run(1f);
            Assert.Equal(1f, Curtain.overlay.alpha);

            // Releasing the lock lets the fade-in run, hiding both the overlay and the loading
            // items.
            fade.ForceLockFade(false, false);
            EngineLoop.Run(1f);
            Assert.Equal(0f, Curtain.overlay.alpha);
            Assert.Equal(0f, Curtain.loadingItems.alpha);
        }

        // ---- B8 achievements ----

        [Fact]
        public void B8_AchievementTriggerablesUnlockTheAchievementAndAddUpTheStat()
        {
            // The stat part adds 2 each time it is triggered.
            var unlock = Set(Part<AchievementTriggerable>("Unlock"), "achievementTag", "ACH_DOCKS");
            var stat = Set(Set(Set(Part<AchievementTriggerable>("Stat"), "achievementTag", "STAT_CLUES"), "isStat", true), "value", 2);
            Wake(unlock); Wake(stat);

            // The stat part is listed twice, so it runs twice: 2 + 2 = 4.
            Triggerable.TriggerEvents(new List<MonoBehaviour> { unlock, stat, stat });

            Assert.True(SteamUserStats.GetAchievement("ACH_DOCKS", out bool achieved) && achieved);
            Assert.True(SteamUserStats.GetStat("STAT_CLUES", out int clues));
            Assert.Equal(4, clues);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- B9 GUI view state ----

        [Fact]
        public void B9_ACutsceneViewStateHidesTheInGameHudUntilItIsPopped()
        {
            HUD hud = HUD.Instance;
            // hudUI is private, so Get reads it by name.
            var hudUI = (HudUI)Get(hud, "hudUI");
            EngineLoop.Run(0.1f);
            Assert.True(hudUI.InGameHudPanel.gameObject.activeSelf);
            Assert.True(hudUI.InteractionPanel.gameObject.activeSelf);

            // Both calls are made with null, and the view state and panels change at once, with no
            // frame run.
            hud.OnTimelineStarted(null);
            Assert.Equal(fenlarix.rip.ui.EGuiViewState.CutScene, GuiViewController.Instance.CurrentState);
            Assert.False(hudUI.InGameHudPanel.gameObject.activeSelf);
            Assert.False(hudUI.InteractionPanel.gameObject.activeSelf);
            Assert.False(Cursor.visible);

            hud.OnTimelineEnded(null);
            Assert.Equal(fenlarix.rip.ui.EGuiViewState.InGame, GuiViewController.Instance.CurrentState);
            Assert.True(hudUI.InGameHudPanel.gameObject.activeSelf);
            Assert.True(hudUI.InteractionPanel.gameObject.activeSelf);
            Assert.True(Cursor.visible);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void B9_UIElementConfigHidesAndShowsHudPartsAndInputBlocksCountUp()
        {
            HUD hud = HUD.Instance;
            var hudUI = (HudUI)Get(hud, "hudUI");
            var cutscene = new GameObject("Cutscene");

            // The flags are combined with OR. The cutscene object is the requester, and the report
            // names it by its GameObject name.
            UIElementsConfig.Instance.HideUIElement((uint)(UIElementsConfig.UIElementFlags.InGameHUD | UIElementsConfig.UIElementFlags.MousePointer), cutscene);
            Assert.False(hudUI.InGameHudPanel.gameObject.activeSelf);
            Assert.False(Cursor.visible);
            Assert.Contains("InGameHUD is hidden, requested by Cutscene", UIElementsConfig.Instance.GetHiddenElementsReport());
            // Showing only InGameHUD brings back the HUD, while the mouse pointer stays hidden, so
            // each flag is released on its own.
            UIElementsConfig.Instance.ShowUIElement((uint)UIElementsConfig.UIElementFlags.InGameHUD, cutscene);
            Assert.True(hudUI.InGameHudPanel.gameObject.activeSelf);
            Assert.False(Cursor.visible);

            // Input blocks are counted: two disables and one enable leave input off until
            // ClearBlocks.
            InputManager.IsInputEnabled = false;
            InputManager.IsInputEnabled = false;
            InputManager.IsInputEnabled = true;
            Assert.False(InputManager.IsInputEnabled);
            InputManager.ClearBlocks();
            Assert.True(InputManager.IsInputEnabled);
        }

        // ---- B10 per-scene lighting ----

        [Fact]
        public void B10_SceneSettingsReplaceTheGlobalLightingWhenTheSceneIsSetUp()
        {
            // Fog, fog colour and ambient intensity differ from their defaults, so their effect
            // can be seen.
            var settings = Part<AdditiveSceneSettings>("Lighting");
            Set(Set(Set(settings, "fog", true), "fogColor", Color.red), "ambientIntensity", 0.25f);
            // The beacon starts scene setup, which is where the settings are expected to reach
            // RenderSettings.
            var beacon = Part<SceneLoadBeacon>("Beacon");
            Wake(settings); Wake(beacon);

            EngineLoop.Run(0.1f);

            Assert.True(RenderSettings.fog);
            Assert.Equal(Color.red, RenderSettings.fogColor);
            Assert.Equal(0.25f, RenderSettings.ambientIntensity);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- B11 debug overlay ----

        [Fact]
        public void B11_TheDebugOverlayShowsTheTextOfEveryEnabledControl()
        {
            var (chapter, dusk, _) = CatalogueAssets();
            GameState.CurrentChapter = chapter;
            GameState.CurrentTimeOfDayStack = new[] { dusk };
            AchievementTracker.UnlockAchievement("ACH_DOCKS");
            // The prefab is expected to contain DebugText and DebugInfoText children, which are
            // looked up by name below.
            var overlay = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/DebugUIPrefab"));
            var controls = new DebugControl[]
            {
                Inactive("Interactions", overlay.transform).AddComponent<InteractionDebugControl>(),
                Inactive("Animation", overlay.transform).AddComponent<AnimationDebugControl>(),
                Inactive("Characters", overlay.transform).AddComponent<CharacterDebugControl>(),
                Inactive("Input", overlay.transform).AddComponent<InputInfoDebugControl>(),
                Inactive("Audio", overlay.transform).AddComponent<AudioDebugControl>(),
                Inactive("Achievements", overlay.transform).AddComponent<AchievementsDebugControl>(),
                Inactive("Objectives", overlay.transform).AddComponent<ObjectiveDebugControl>(),
                Inactive("GuiView", overlay.transform).AddComponent<GuiViewDebugControl>(),
            };
            // Controls are added inactive and then activated together after every one exists.
            foreach (var control in controls) control.gameObject.SetActive(true);
            var info = overlay.transform.Find("DebugInfoText").GetComponent<Text>();

            EngineLoop.Run(0.1f);
            // The info text is expected to stay empty until each control's enabled flag is set
            // below.
            Assert.Contains("image effects", overlay.transform.Find("DebugText").GetComponent<Text>().text);
            Assert.Equal("", info.text);

            // Starting a timeline switches the GUI view to CutScene, so the GUI view control has
            // more than one state to list.
            foreach (var control in controls) control.enabled = true;
            HUD.Instance.OnTimelineStarted(null);
            EngineLoop.Run(0.1f);

            // Headers of the controls whose text is checked only by header. The achievements and
            // GUI view controls are checked by their content below.
            foreach (var header in new[] { "// Interactions", "// Anim", "// Characters", "// Input", "// Audio", "// Objectives" })
                Assert.Contains(header, info.text);
            Assert.Contains("'ACH_DOCKS'", info.text);
            Assert.Contains("chapter: Chapter1 scene: ", info.text);
            Assert.Contains("time of day stack: Dusk,", info.text);
            // The GUI view lines list CutScene before InGame, one per line.
            Assert.Contains("// Gui View\nCutScene\nInGame\n", info.text);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }
    }
}
