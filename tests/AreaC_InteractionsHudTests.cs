/*
 * Runs end-to-end tests for the interaction system: its lifecycle, starting routes and icons, the
 * individual interaction types, triggerables, markers with spawn points, and the HUD. Tests build
 * a small scene in code, then step the engine loop with EngineLoop.Run, Step or RunUntil,
 * asserting that RunUntil's condition came true within its limit. The static helpers assemble the
 * parts. Level makes the load beacon and an interaction root that stays inactive until a test has
 * added its children. So and With write serialized fields by name, and Interactive pairs an
 * IInteraction component with its Interaction wrapper. Results are read from completion counts,
 * the GUI view state, HUD objects, posted sound events and the loop's exception count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.savedata;
using fenlarix.rip.ui;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area C: interactions, triggerables, markers and spawn points, the HUD.</summary>
    public class AreaC_InteractionsHudTests : EngineTest
    {
        /// <summary>
        /// Resolved from an assembly-qualified name string rather than typeof. Delay therefore
        /// builds this component through the Type-based overloads of Interactive and With.
        /// </summary>
        static readonly Type DelayType = Type.GetType("fenlarix.rip.DelayInteraction, Game");

        // ---- scene parts ----

        /// <summary>The level's load beacon and its interaction root (InteractionManager), not yet woken.</summary>
        static GameObject Level()
        {
            // The beacon is created on its own object and not kept; only the interaction root is
            // returned to the caller.
            new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            // The root starts inactive so a test can add every interaction under it before any of
            // them wakes. Tests call root.SetActive(true) as their last setup step.
            var root = Inactive("Interactions");
            root.AddComponent<InteractionManager>();
            return root;
        }

        /// <summary>
        /// Used as a RunUntil condition after the level root is activated, so later steps run
        /// against a launched scene.
        /// </summary>
        static bool Launched() => StageCoordinator.Instance.SceneLaunched;

        /// <summary>An interaction asset with the given dependency lists.</summary>
        static InteractionSO So(InteractionSO[] pre = null, InteractionSO[] term = null, InteractionSO[] agg = null, InteractionSO[] inhib = null)
        {
            // A null list argument becomes an empty array, so the asset never holds a null
            // dependency list. For example, So(pre: new[] { soA }) gives one prerequisite and
            // three empty lists.
            var so = ScriptableObject.CreateInstance<InteractionSO>();
            Set(so, "_preRequisites", pre ?? new InteractionSO[0]);
            Set(so, "_terminationRequisites", term ?? new InteractionSO[0]);
            Set(so, "_aggregates", agg ?? new InteractionSO[0]);
            Set(so, "_inhibitors", inhib ?? new InteractionSO[0]);
            return so;
        }

        /// <summary>A component added with its serialized fields set.</summary>
        static T With<T>(GameObject go, params (string field, object value)[] fields) where T : Component => (T)With(go, typeof(T), fields);

        /// <summary>
        /// The non-generic overload serves callers that only know the type at run time, such as
        /// Delay with DelayType. The generic With casts its result.
        /// </summary>
        static Component With(GameObject go, Type type, params (string field, object value)[] fields)
        {
            // Unity defers Awake on an inactive object until activation, so the fields written
            // next are already in place when it runs. On an active object, Awake has already run
            // by the time they are set.
            var c = go.AddComponent(type);
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        /// <summary>An interactable object under the level root: the IInteraction component and its Interaction wrapper.</summary>
        static T Interactive<T>(Transform parent, string name, InteractionSO so, params (string, object)[] fields) where T : MonoBehaviour
            => (T)Interactive(typeof(T), parent, name, so, fields);

        /// <summary>
        /// Builds the object inactive, adds the IInteraction component with its fields, then adds
        /// the Interaction wrapper pointing at that component and at the asset. Activation comes
        /// last, so both are wired before either wakes.
        /// </summary>
        static MonoBehaviour Interactive(Type type, Transform parent, string name, InteractionSO so, params (string, object)[] fields)
        {
            var go = Inactive(name, parent);
            var component = (MonoBehaviour)With(go, type, fields);
            // The wrapper is linked by assignment rather than lookup, so an object can carry more
            // than one wrapper; the conversation test relies on this.
            var wrapper = go.AddComponent<Interaction>();
            wrapper.interaction = component;
            wrapper.InteractionSo = so;
            // Under a root from Level this only sets activeSelf. The object stays inactive in the
            // hierarchy until the root itself is activated.
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Passes the trigger route as startOn and the run length as interactionEndDelay. For
        /// example, Delay(root, "Held", so, AutoStart, 0.5f) gives an interaction that starts on
        /// its own and ends about half a second later.
        /// </summary>
        static MonoBehaviour Delay(Transform parent, string name, InteractionSO so, InteractionTrigger startOn, float seconds = 1f)
            => Interactive(DelayType, parent, name, so, ("startOn", startOn), ("interactionEndDelay", seconds));

        /// <summary>A prefab as the project holds it: active itself, but out of the scene (under an inactive holder).</summary>
        static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            // Each call makes a new inactive "Assets" holder, so the returned object is activeSelf
            // but never active in the hierarchy. Its components therefore do not wake while it
            // serves as a prefab.
            go.transform.SetParent(Inactive("Assets").transform, false);
            return go;
        }

        /// <summary>An entity asset whose prefab carries the Entity.</summary>
        static EntitySO EntityAsset(string name)
        {
            var eso = ScriptableObject.CreateInstance<EntitySO>();
            eso.name = "ESO_" + name;
            eso.Prefab = Prefab(name);
            // Links both ways: the asset's Prefab is the object, and the object's Entity points
            // back at the asset.
            With<Entity>(eso.Prefab, ("entitySO", eso));
            return eso;
        }

        /// <summary>A controllable party member standing in the scene (its own root entity), handed to the actor list.</summary>
        static Character Player(string name, Vector3 position)
        {
            // Unlike EntityAsset, the scene object itself carries the Entity. The asset's Prefab
            // is a separate out-of-scene object.
            var eso = ScriptableObject.CreateInstance<EntitySO>();
            eso.name = "ESO_" + name;
            eso.Prefab = Prefab(name);
            var settings = ScriptableObject.CreateInstance<CharacterConfigSettingsSO>();
            settings.Settings.characterInitData.controllable = true;
            // The array has one slot per actor config type, but only the Player slot is filled.
            // The other slots stay null.
            var configs = new CharacterConfigSettingsSO[ActorList.numActorConfigTypes];
            configs[(int)ActorConfig.Player] = settings;
            // Kept inactive until every component is added, so Character and CharacterConfig wake
            // with the movement components and configs already present.
            var go = Inactive(name);
            go.transform.position = position;
            With<Entity>(go, ("entitySO", eso));
            foreach (var t in new[] { typeof(RootEntity), typeof(Animator), typeof(NavMeshAgent), typeof(Rigidbody), typeof(CapsuleCollider),
                                      typeof(LocomotionSimpleAgent), typeof(CharacterMovement) })
                go.AddComponent(t);
            var character = go.AddComponent<Character>();
            With<CharacterConfig>(go, ("configSOs", configs));
            go.SetActive(true);
            // Registration comes before RebuildActorLists; the rebuild runs once the asset is in
            // the list.
            ActorList.Instance.AddEntities(new List<EntitySO> { eso });
            ActorList.Instance.RebuildActorLists();
            return character;
        }

        /// <summary>
        /// Reads whether the character's locomotion component currently refuses movement. Blocking
        /// interactions set this while they run.
        /// </summary>
        static bool Blocked(Character c) => c.Locomotion.MovementBlocked;

        static MarkerSO MarkerAsset(string name, Vector3 position)
        {
            var m = ScriptableObject.CreateInstance<MarkerSO>();
            m.name = name;
            m.position = position;
            return m;
        }

        /// <summary>The level's marker manager with its collection.</summary>
        static void Markers(params MarkerSO[] markers)
        {
            // Every call makes a new marker manager object. The collection is assigned while that
            // object is inactive, so the manager wakes with its markers already present.
            var collection = ScriptableObject.CreateInstance<MarkerCollectionSO>();
            collection.Markers.AddRange(markers);
            With<MarkerManager>(Inactive("Markers"), ("collection", collection)).gameObject.SetActive(true);
        }

        static SpawnPoint SpawnPointAt(string name, bool considerForDefault, params (EntitySO entity, MarkerSO marker)[] entries)
        {
            var collection = ScriptableObject.CreateInstance<SpawnPointCollectionSO>();
            foreach (var (entity, marker) in entries)
                collection.SpawnPointData.Add(new SpawnPointData { Entity = entity, Marker = marker });
            // With no entries, the spawn data field is null rather than an empty collection. The
            // "SP_Empty" point in the default-spawn test is built this way.
            var point = With<SpawnPoint>(Inactive(name), ("spawnPointData", entries.Length > 0 ? collection : null), ("considerForDefaultSpawn", considerForDefault));
            point.gameObject.SetActive(true);
            return point;
        }

        /// <summary>The level's camera rig: the director and its main (follow) camera.</summary>
        static Camera Cameras()
        {
            // The director and camera are built inactive and switched on child first, then the
            // director. The camera and its FollowCamera are in place before the director wakes.
            var go = Inactive("CameraDirector");
            go.AddComponent<CameraDirector>();
            var cam = Inactive("MainCamera", go.transform).AddComponent<Camera>();
            // The "MainCamera" tag is what Unity's Camera.main looks up, so this camera counts as
            // the scene's main one.
            cam.gameObject.tag = "MainCamera";
            cam.gameObject.AddComponent<FollowCamera>();
            cam.gameObject.SetActive(true);
            go.SetActive(true);
            return cam;
        }

        /// <summary>The level's movie player: the video, the camera it renders to and its controller.</summary>
        static VideoPlayer MoviePlayer()
        {
            var go = Inactive("MoviePlayer");
            var video = go.AddComponent<VideoPlayer>();
            // The video renders to a camera on the same object. The controller gets the player and
            // a fresh AudioSource as serialized fields before activation.
            video.targetCamera = go.AddComponent<Camera>();
            With<VideoPlayerController>(go, ("_UnityVidPlayer", video), ("_audioSource", go.AddComponent<AudioSource>()));
            go.SetActive(true);
            return video;
        }

        /// <summary>
        /// Reads the HUD's private "hudUI" field, which holds the panel and attach-point references
        /// the tests inspect.
        /// </summary>
        static HudUI HudUi => (HudUI)Get(HUD.Instance, "hudUI");

        /// <summary>
        /// The fade curtain's overlay alpha: 1 means fully faded to black, 0 means clear. The
        /// scripted-interaction and triggerable tests assert both ends.
        /// </summary>
        static float CurtainAlpha => ((CanvasGroup)Get(FadeOut.Instance, "overlay")).alpha;

        static EGuiViewState View => GuiViewController.Instance.CurrentState;

        /// <summary>
        /// Sends the pointer-enter event straight to the object through ExecuteEvents, without any
        /// raycast or pointer position.
        /// </summary>
        static void Hover(GameObject go) => ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

        /// <summary>
        /// The modifier is held across the key press and one 0.02-second step, then released. The
        /// frame that sees the key also sees the modifier.
        /// </summary>
        static void Key(KeyCode key, KeyCode modifier = KeyCode.None)
        {
            if (modifier != KeyCode.None) EngineLoop.HoldKey(modifier, true);
            EngineLoop.PressKey(key);
            EngineLoop.Step(0.02f);
            if (modifier != KeyCode.None) EngineLoop.HoldKey(modifier, false);
        }

        /// <summary>
        /// Matches the event name exactly against the sound engine's record of posted events.
        /// </summary>
        static bool Posted(string akEvent) => AkSoundEngine.PostedEvents.Contains(akEvent);

        // ---- C1 interaction lifecycle ----

        [Fact]
        public void C1_CompletionIsCountedSavedByGuidAndUnlocksTheNextInteraction()
        {
            // B's only prerequisite is A, and both are AutoStart Delay interactions with the
            // default one-second run.
            var root = Level();
            var soA = So();
            var soB = So(pre: new[] { soA });
            Delay(root.transform, "A", soA, InteractionTrigger.AutoStart);
            Delay(root.transform, "B", soB, InteractionTrigger.AutoStart);
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => soA.TimesCompleted == 1, 5));
            // Checked in the step where A's count reaches 1: B, gated on A, is not yet running at
            // that moment.
            Assert.False(soB.Interaction.Running);
            // The completion is saved under the asset's Guid, and the JSON holds the counter
            // written as "timesCompleted":1.
            Assert.True(SaveDataManager.Instance.GetJsonData(soA.Guid, out var json));
            Assert.Contains("\"timesCompleted\":1", json);
            Assert.True(EngineLoop.RunUntil(() => soB.TimesCompleted == 1, 5));
            // Fails the test if anything raised an exception during the run, even when every
            // behaviour assertion passed.
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C1_InhibitorHoldsBackUntilItEnds_TerminationRequisiteStopsARun()
        {
            var root = Level();
            // Held is gated by the inhibitor, and Stopped has Term as its termination requisite.
            // The inhibitor runs 1 second; Held and Term run half a second each.
            var soInhibitor = So(); var soTerm = So();
            var soHeld = So(inhib: new[] { soInhibitor });
            var soStopped = So(term: new[] { soTerm });
            Delay(root.transform, "Inhibitor", soInhibitor, InteractionTrigger.AutoStart, 1f);
            Delay(root.transform, "Held", soHeld, InteractionTrigger.AutoStart, 0.5f);
            Delay(root.transform, "Term", soTerm, InteractionTrigger.AutoStart, 0.5f);
            // A WaitUntilNotifiedInteraction does not end by itself, so Stopped can only finish by
            // being notified or stopped through its requisite.
            var stopped = Interactive<WaitUntilNotifiedInteraction>(root.transform, "Stopped", soStopped);
            root.SetActive(true);

            // When the inhibitor has completed, Held has neither completed nor started, so an
            // inhibitor holds its target back for its whole run.
            Assert.True(EngineLoop.RunUntil(() => soInhibitor.TimesCompleted == 1, 5));
            Assert.Equal(0, soHeld.TimesCompleted);
            Assert.False(soHeld.Interaction.Running);
            // Traced: the inhibitor ends at about 1 second, and Held then needs its 0.5 seconds,
            // which fits inside the 2-second limit.
            Assert.True(EngineLoop.RunUntil(() => soHeld.TimesCompleted == 1, 2));

            // The requisite ended: the waiting interaction stopped without completing and can't start again.
            Assert.Equal(1, soTerm.TimesCompleted);
            Assert.False(((IInteraction)stopped).Running);
            Assert.False(soStopped.Interaction.Active);
            Assert.Equal(0, soStopped.TimesCompleted);
        }

        [Fact]
        public void C1_AggregatesStartTheirParentAndItEndsWhenAllHaveEnded()
        {
            var root = Level();
            var soX = So(); var soY = So();
            var soParent = So(agg: new[] { soX, soY });
            // X ends at about 0.5 seconds and Y at about 1.5. Parent is CustomStart with a
            // 10-second delay, so it can only end early through its aggregates.
            Delay(root.transform, "X", soX, InteractionTrigger.AutoStart, 0.5f);
            Delay(root.transform, "Y", soY, InteractionTrigger.AutoStart, 1.5f);
            Delay(root.transform, "Parent", soParent, InteractionTrigger.CustomStart, 10f);
            root.SetActive(true);

            // Once X has completed, the parent has been started by its aggregates but has not
            // finished, because Y is still running.
            Assert.True(EngineLoop.RunUntil(() => soX.TimesCompleted == 1, 5));
            Assert.True(soParent.Interaction.Running);
            Assert.Equal(0, soParent.TimesCompleted);
            // The parent completes within 2 more seconds, long before its own 10-second delay. It
            // ended because both aggregates ended.
            Assert.True(EngineLoop.RunUntil(() => soParent.TimesCompleted == 1, 2));
            Assert.Equal(1, soY.TimesCompleted);
        }

        [Fact]
        public void C1_CompletionFromAnEarlierSessionIsLoaded()
        {
            var root = Level();
            var soDone = So();
            var soNext = So(pre: new[] { soDone });
            // The saved completion is added before the root activates, so Done wakes already
            // counted as completed once.
            SaveDataManager.Instance.AddJsonData(soDone.Guid, "{\"timesCompleted\":1}");
            Delay(root.transform, "Done", soDone, InteractionTrigger.AutoStart);
            // Next only needs Done as a prerequisite, and the saved completion satisfies that.
            Delay(root.transform, "Next", soNext, InteractionTrigger.AutoStart, 0.5f);
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => soNext.TimesCompleted == 1, 5));
            // The loaded count marks Done complete and inactive, and its count stays at 1 rather
            // than rising to 2.
            Assert.True(soDone.Interaction.Complete);
            Assert.False(soDone.Interaction.Active);
            Assert.Equal(1, soDone.TimesCompleted);
            // The log shows that Next auto-started and Done did not, so a completed interaction is
            // not run again on load.
            Assert.Contains("Log: Auto Starting: Next", EngineLoop.Log);
            Assert.DoesNotContain("Log: Auto Starting: Done", EngineLoop.Log);
        }

        // ---- C2 starting interactions ----

        [Fact]
        public void C2_PlayerEnteringTheRadiusStartsATouchInteractionAndIsHeldWhileItRuns()
        {
            var hud = HUD.Instance;
            var mary = Player("Mary", Vector3.zero);
            MoviePlayer();
            var root = Level();
            var so = So();
            // A one-second clip that blocks movement and starts on touch. The proximity trigger
            // added below filters for Mary's entity.
            var movie = Interactive<MovieInteraction>(root.transform, "Gate", so, ("startOn", InteractionTrigger.StartOnTouch),
                ("_blocksMovement", true), ("_videoClip", new VideoClip { name = "Gate", length = 1 }));
            movie.gameObject.AddComponent<BoxCollider>();
            With<InteractionProximityTrigger>(movie.gameObject, ("targetFilter", new List<EntitySO> { mary.Entity }));
            root.SetActive(true);
            // Two seconds with no trigger contact leave Mary free, so nothing starts before the
            // touch.
            EngineLoop.Run(2);
            Assert.False(Blocked(mary));

            // OnTriggerEnter is sent directly with Mary's collider instead of waiting for a
            // physics contact. The start and the block are both visible in the same call.
            movie.SendMessage("OnTriggerEnter", mary.Collider);
            Assert.True(((IInteraction)movie).Running);
            Assert.True(Blocked(mary));
            Assert.True(EngineLoop.RunUntil(() => so.TimesCompleted == 1, 5));
            // Movement is released once the interaction completes after the one-second clip.
            Assert.False(Blocked(mary));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C2_TheLeaderWalkingIntoATransitionKeepsItRunningUntilItsSceneHasLoaded()
        {
            var mary = Player("Mary", Vector3.zero);
            var root = Level();
            var so = So();
            // A non-exclusive additive load of "Cellar" with no fade.
            var door = Interactive<LevelTransitionAdditive>(root.transform, "ToCellar", so, ("startOn", InteractionTrigger.StartOnTouch),
                ("scenesToLoad", new[] { new SceneLoadData { sceneToLoad = "Cellar", levelIsExclusive = false, fadeStyle = FadeOut.FadeType.None } }));
            door.gameObject.AddComponent<BoxCollider>();
            With<InteractionProximityTrigger>(door.gameObject, ("targetFilter", new List<EntitySO> { mary.Entity }));
            root.SetActive(true);
            // The trigger is only sent after launch, so the transition starts in a running scene.
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            door.SendMessage("OnTriggerEnter", mary.Collider);
            Assert.True(((IInteraction)door).Running);
            Assert.True(EngineLoop.RunUntil(() => so.TimesCompleted == 1, 5));
            // Once the door's run is counted complete, the target scene reports loaded and the
            // door has stopped running.
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Cellar").isLoaded);
            Assert.False(((IInteraction)door).Running);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C2_AUiStartedBlockingInteractionReleasesTheActorsUnderItsObjectWhenItEnds()
        {
            MoviePlayer();
            var root = Level();
            var so = So();
            var movie = Interactive<MovieInteraction>(root.transform, "Portrait", so, ("startOn", InteractionTrigger.StartOnUI),
                ("_blocksMovement", true), ("_videoClip", new VideoClip { name = "Portrait", length = 1 }));
            // The sitter is a bare locomotion agent with an Actor, parented under the movie's
            // object, so it is one of the actors beneath the interaction.
            var sitter = new GameObject("Sitter", typeof(Animator), typeof(NavMeshAgent)).AddComponent<LocomotionSimpleAgent>();
            sitter.transform.SetParent(movie.transform, false);
            With<Actor>(sitter.gameObject, ("actor", sitter));
            root.SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            // OnUISelect returns true when it starts the interaction, and the block on the sitter
            // takes effect in the same call.
            Assert.True(movie.GetComponent<InteractableObject>().OnUISelect(so.Interaction));
            Assert.True(sitter.MovementBlocked);
            Assert.True(EngineLoop.RunUntil(() => so.TimesCompleted == 1, 5));
            // The movie ends after its one-second clip, and the sitter under its object is
            // released.
            Assert.False(sitter.MovementBlocked);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C2_EachTriggerTypeStartsOnlyByItsOwnRoute()
        {
            var root = Level();
            var soOnly = So(); var soUi = So(); var soCustom = So();
            // One interaction per route: StartOnStartOnly, StartOnUI and CustomStart, each running
            // 0.3 seconds once started.
            Delay(root.transform, "Only", soOnly, InteractionTrigger.StartOnStartOnly, 0.3f);
            var ui = Delay(root.transform, "Ui", soUi, InteractionTrigger.StartOnUI, 0.3f).GetComponent<InteractableObject>();
            var custom = Delay(root.transform, "Custom", soCustom, InteractionTrigger.CustomStart, 0.3f).GetComponent<InteractableObject>();
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(Launched, 5));
            // The "Only" auto-start must appear in the log at or before the launch line. A missing
            // entry gives IndexOf -1 and falls outside the range.
            Assert.InRange(EngineLoop.Log.IndexOf("Log: Auto Starting: Only"), 0, EngineLoop.Log.IndexOf("Log: SCENE LAUNCHED!!!!!"));
            Assert.False(soUi.Interaction.Running || soCustom.Interaction.Running);
            // Each route refuses the others: a custom start on the UI interaction and a UI select
            // on the custom one both return false.
            Assert.False(soUi.TryCustomStart());
            Assert.False(custom.OnUISelect(soCustom.Interaction));
            Assert.True(ui.OnUISelect(soUi.Interaction));
            // A second UI select on an interaction that is already running returns false.
            Assert.False(ui.OnUISelect(soUi.Interaction));
            Assert.True(soCustom.TryCustomStart());
            // All three are running at once, so with 0.3-second runs their summed completions
            // reach 3 well inside the 2 seconds.
            Assert.True(EngineLoop.RunUntil(() => soOnly.TimesCompleted + soUi.TimesCompleted + soCustom.TimesCompleted == 3, 2));
        }

        // ---- C3 interaction icons ----

        /// <summary>An interaction point listing the object's interaction under the given option name.</summary>
        static void Point(MonoBehaviour interaction, InteractionGUIType type, string option, Interaction.InteractionType kind, Camera cam,
            InteractionIconOrientation orientation = InteractionIconOrientation.Default)
        {
            var go = interaction.gameObject;
            // Kept as an object so every Set below writes into the one instance that is then
            // handed to the InteractionPoint.
            object data = new InteractionPointData();
            // The point is named after the object and attached to it. It focuses the given camera
            // and lists one option whose data links the object's Interaction wrapper and
            // InteractableObject.
            foreach (var (field, value) in new (string, object)[] { ("_name", go.name), ("_guiAttachPoint", go), ("_focusCamera", cam), ("orientation", orientation),
                ("_interactionDataList", new List<InteractionData> { new InteractionData { _name = option, _type = kind,
                    _interaction = go.GetComponent<Interaction>(), _interactableObject = go.GetComponent<InteractableObject>() } }) })
                Set(data, field, value);
            // The InteractionPoint is added last, once its data is complete, and receives the GUI
            // type (Multiple or Navigation) with the data.
            With<InteractionPoint>(go, ("_interactionGuiType", type), ("_interactionPointData", data));
        }

        [Fact]
        public void C3_IconsFollowTheirPointShowTheOptionsOnHoverAndStartOnClick()
        {
            var cam = Cameras();
            // The camera sits behind and above the origin facing the scene. Moving the well along
            // +x then shifts its screen icon right.
            cam.transform.position = new Vector3(0, 1, -10);
            var hud = HUD.Instance;
            var root = Level();
            var soWell = So(); var soDoor = So();
            var well = Delay(root.transform, "Well", soWell, InteractionTrigger.StartOnUI, 0.5f);
            Point(well, InteractionGUIType.Multiple, "Draw water", Interaction.InteractionType.Examine, cam);
            var door = Delay(root.transform, "Door", soDoor, InteractionTrigger.StartOnUI, 0.5f);
            door.transform.position = new Vector3(-3, 0, 0);
            Point(door, InteractionGUIType.Navigation, "Leave", Interaction.InteractionType.LevelTransition, cam, InteractionIconOrientation.Door);
            root.SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            var panel = hud.InteractionPanelController.transform;
            // Icons are found under the interaction panel by the object name plus "Gui": "WellGui"
            // here, "DoorGui" for the door.
            var wellIcon = panel.Find("WellGui");
            Assert.True(wellIcon.gameObject.activeInHierarchy);
            var x = wellIcon.GetComponent<RectTransform>().anchoredPosition.x;
            well.transform.position = new Vector3(2, 0, 0);
            EngineLoop.Step(0.02f);
            // One 0.02-second step after moving the well from 0 to x = 2, the icon's anchored x
            // has grown, so icons track their point every frame.
            Assert.True(wellIcon.GetComponent<RectTransform>().anchoredPosition.x > x);

            var items = wellIcon.Find("Items").gameObject;
            // The option list stays hidden until a pointer enters the icon.
            Assert.False(items.activeSelf);
            Hover(wellIcon.gameObject);
            Assert.True(items.activeSelf);
            // Option entries are named by the option text plus "Icon", so "Draw water" becomes
            // "Draw waterIcon".
            var option = items.transform.Find("Draw waterIcon");
            Assert.Equal("Draw water", option.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // The click only counts once the option reports IsEnabled, so the test waits for that
            // first.
            Assert.True(EngineLoop.RunUntil(() => option.GetComponent<InteractionIconTextItem>().IsEnabled, 3));
            Click(option.gameObject);
            Assert.True(soWell.Interaction.Running);
            // A child option click posts the child-select sound as well as starting the
            // interaction.
            Assert.True(Posted(AkEventId.PLAY_INTERACTION_CHILD_SELECT));

            var doorIcon = panel.Find("DoorGui");
            Assert.NotNull(doorIcon.GetComponent<InteractionNavigationIcon>());
            // A navigation icon has no option list; clicking its own IconRoot/Icon starts the
            // door's interaction.
            Click(doorIcon.Find("IconRoot/Icon").gameObject);
            Assert.True(EngineLoop.RunUntil(() => soDoor.Interaction.Running, 2));
            Assert.True(EngineLoop.RunUntil(() => soWell.TimesCompleted == 1 && soDoor.TimesCompleted == 1, 3));
            // After the well's interaction completes, its icon root is hidden.
            Assert.False(wellIcon.Find("IconRoot").gameObject.activeSelf);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C3_WithAProximityTriggerTheIconShowsOnlyWhileTheLeaderIsInTheRadius()
        {
            var cam = Cameras();
            var hud = HUD.Instance;
            var mary = Player("Mary", Vector3.zero);
            var root = Level();
            // The Delay uses its default one-second run. The proximity trigger below filters for
            // Mary and governs whether the icon shows.
            var well = Delay(root.transform, "Well", So(), InteractionTrigger.StartOnUI);
            Point(well, InteractionGUIType.Multiple, "Draw water", Interaction.InteractionType.Examine, cam);
            well.gameObject.AddComponent<BoxCollider>();
            With<InteractionProximityTrigger>(well.gameObject, ("targetFilter", new List<EntitySO> { mary.Entity }));
            root.SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            var icon = hud.InteractionPanelController.transform.Find("WellGui").gameObject;
            // After launch, with Mary not yet inside the radius, the icon object itself is
            // inactive.
            Assert.False(icon.activeSelf);
            well.SendMessage("OnTriggerEnter", mary.Collider);
            Assert.True(icon.activeSelf);
            well.SendMessage("OnTriggerExit", mary.Collider);
            // The exit message hides the icon again immediately, without a step in between.
            Assert.False(icon.activeSelf);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- C4 the interactions ----

        [Fact]
        public void C4_ScriptedInteractionFadesPosesTheCharacterAndReleasesIt()
        {
            var mary = Player("Mary", Vector3.zero);
            var seat = MarkerAsset("Seat", new Vector3(5, 0, 2));
            Markers(seat);
            var root = Level();
            var so = So();
            // The sync puts Mary at the Seat marker in the "sit" animation with movement blocked.
            // useFadeoutBookends wraps the run in a fade out and a fade in.
            var sync = new AnimSyncObject { entity = mary.Entity, animState = "sit", blocksMovement = true };
            Set(sync, "syncMarker", seat);
            var scripted = Interactive<ScriptedInteraction>(root.transform, "SitDown", so, ("startOn", InteractionTrigger.AutoStart),
                ("useFadeoutBookends", true), ("animsyncs", new List<AnimSyncObject> { sync }));
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => ((IInteraction)scripted).Running, 5));
            // When the run starts, Mary has not moved yet; she is placed under cover of the fade.
            Assert.Equal(Vector3.zero, mary.transform.position);
            EngineLoop.Run(0.3f);
            // Traced: 0.3 seconds into the run the curtain is fully opaque. Mary then reaches the
            // seat within a further 0.3 seconds.
            Assert.Equal(1f, CurtainAlpha);
            Assert.True(EngineLoop.RunUntil(() => mary.transform.position == seat.position, 0.3f));
            Assert.True(mary.Locomotion.Sit);
            Assert.True(Blocked(mary));
            Assert.True(mary.Animator.GetCurrentAnimatorStateInfo(0).IsName("sit"));

            Assert.True(EngineLoop.RunUntil(() => so.TimesCompleted == 1, 2));
            // On completion she is out of the sit pose and free to move. The curtain then clears
            // back to 0 within 2 seconds.
            Assert.False(mary.Locomotion.Sit);
            Assert.False(Blocked(mary));
            Assert.True(EngineLoop.RunUntil(() => CurtainAlpha == 0f, 2));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_ScriptedInteractionRunsItsConversationAndEndsWithIt()
        {
            Cameras();
            var hud = HUD.Instance;
            var root = Level();
            var soScene = So(); var soTalk = So();
            var scripted = Interactive<ScriptedInteraction>(root.transform, "Bench", soScene, ("startOn", InteractionTrigger.AutoStart));
            var go = scripted.gameObject;
            // Each ink line ends with tags for the speaker and a sound event. The test expects
            // "Play_Ana_01" and then "Play_Ana_02" to be posted as the lines play.
            var talk = With<Conversation>(go, ("ink", new TextAsset("Sit with me a while. # Ana # Play_Ana_01\nThe fire is warm. # Ana # Play_Ana_02\n")),
                ("speakerCameraArray", new[] { new SpeakerCameraMapping { character = "Ana", speaker = new GameObject("Ana") } }),
                ("triggerableArray", new TriggerableMapping[0]), ("cameraOverrideArray", new CameraMapping[0]), ("startOn", InteractionTrigger.CustomStart));
            // A second wrapper on the same object registers the conversation as its own
            // interaction under soTalk. Its CustomStart route is expected to be driven by the
            // scripted interaction.
            var wrapper = go.AddComponent<Interaction>();
            wrapper.interaction = talk;
            wrapper.InteractionSo = soTalk;
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => Posted("Play_Ana_01"), 5));
            Assert.True(((IInteraction)scripted).Running);
            // The scripted interaction ends with the conversation. By then both lines have posted,
            // and soTalk has completed once.
            Assert.True(EngineLoop.RunUntil(() => soScene.TimesCompleted == 1, 10));
            Assert.True(Posted("Play_Ana_02"));
            Assert.Equal(1, soTalk.TimesCompleted);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_EnablerTriggerableAndWaitUntilNotifiedInteractionsReachTheirResults()
        {
            var root = Level();
            var lamp = Inactive("Lamp");
            var rubble = new GameObject("Rubble");
            var soEnabler = So(); var soMusic = So(); var soWait = So();
            // One entry turns the inactive Lamp on and the other turns the active Rubble off. The
            // test then reads both results.
            Interactive<EnablerInteraction>(root.transform, "Enabler", soEnabler, ("objectsToUpdate", new List<EnablerInteraction.ObjectsToEnable> {
                new EnablerInteraction.ObjectsToEnable { thisObject = lamp, enabled = true },
                new EnablerInteraction.ObjectsToEnable { thisObject = rubble, enabled = false } }));
            var music = Interactive<TriggerableInteraction>(root.transform, "Music", soMusic);
            var state = With<AkState>(music.gameObject, ("stateGroup", "Music"), ("state", "Tense"));
            // The triggerable holds the AkState as its event handler, so firing it sets the
            // "Music" state group to "Tense".
            music.SetObjectToTrigger(With<AkTriggerable>(music.gameObject, ("akEventHandlers", new List<AkUnityEventHandler> { state })));
            var wait = Interactive<WaitUntilNotifiedInteraction>(root.transform, "Wait", soWait);
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => soEnabler.TimesCompleted == 1 && soMusic.TimesCompleted == 1, 5));
            Assert.True(lamp.activeSelf);
            Assert.False(rubble.activeSelf);
            Assert.Equal("Tense", AkSoundEngine.States["Music"]);
            Assert.True(((IInteraction)wait).Running);
            // A full second of running does not complete the wait interaction. Only the explicit
            // EndInteraction call below counts it.
            EngineLoop.Run(1);
            Assert.Equal(0, soWait.TimesCompleted);
            wait.EndInteraction();
            // EndInteraction completes synchronously: the count is 1 with no further step.
            Assert.Equal(1, soWait.TimesCompleted);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_SpawnTeleportAndSetNavTargetMoveEntities()
        {
            var mary = Player("Mary", Vector3.zero);
            var post = MarkerAsset("Post", new Vector3(4, 0, 0));
            var cell = MarkerAsset("Cell", new Vector3(-6, 0, 3));
            var door = MarkerAsset("Door", new Vector3(0, 0, 8));
            Markers(post, cell, door);
            var guard = EntityAsset("Guard");
            // The spawn point is not a default spawn and maps the Guard entity to the Post marker.
            var point = SpawnPointAt("SP_Guard", false, (guard, post));
            var root = Level();
            var soSpawn = So(); var soJail = So(); var soWalk = So();
            Interactive<SpawnInteraction>(root.transform, "SpawnGuard", soSpawn, ("spawnPoint", point), ("startOn", InteractionTrigger.CustomStart));
            var jail = Interactive<TeleportInteraction>(root.transform, "Jail", soJail, ("startOn", InteractionTrigger.StartOnUI),
                ("teleportData", new List<TeleportObject> { new TeleportObject { entity = guard, teleportLocationMarker = cell } }));
            Interactive<SetNavTarget>(root.transform, "WalkToDoor", soWalk, ("entity", mary.Entity), ("targetMarker", door),
                ("triggerType", InteractionTrigger.CustomStart));
            root.SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            // No Guard instance exists until the spawn interaction is started.
            Assert.Null(guard.Root);
            Assert.True(soSpawn.TryCustomStart());
            // The spawn happens inside TryCustomStart, so the Guard's root already stands at Post
            // when the call returns.
            Assert.Equal(post.position, guard.Root.transform.position);
            Assert.True(EngineLoop.RunUntil(() => soSpawn.TimesCompleted == 1, 1));
            // After completing, the spawn interaction refuses a second custom start.
            Assert.False(soSpawn.TryCustomStart());

            Assert.True(jail.GetComponent<InteractableObject>().OnUISelect(soJail.Interaction));
            // The teleport is applied within OnUISelect, moving the spawned Guard from Post at (4,
            // 0, 0) to Cell at (-6, 0, 3).
            Assert.Equal(cell.position, guard.Root.transform.position);

            Assert.True(soWalk.TryCustomStart());
            Assert.True(EngineLoop.RunUntil(() => Vector3.Distance(mary.transform.position, door.position) < 1f, 10));
            // SetNavTarget counts as complete once Mary has walked to within 1 unit of the Door
            // marker.
            Assert.Equal(1, soWalk.TimesCompleted);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_StoryQueryStartsTheBranchTheStoryStateChooses()
        {
            // The story sets gate_open to 1, and both queries below read that variable.
            StoryStateController.Instance.InitStory(new Story("VAR gate_open = 1\nThe gate creaks."));
            var root = Level();
            var branches = new[] { "Open", "Shut", "Two", "NotTwo" }.ToDictionary(n => n, n => So());
            // Every branch is a CustomStart Delay of 0.1 seconds, so it runs only when a query
            // starts it.
            foreach (var b in branches) Delay(root.transform, b.Key, b.Value, InteractionTrigger.CustomStart, 0.1f);
            // No queryType is given for IsOpen, and with gate_open = 1 the test expects the
            // succeeded branch, "Open".
            Interactive<StoryQuery>(root.transform, "IsOpen", So(), ("queryParameter", "gate_open"),
                ("succeeded", branches["Open"]), ("failed", branches["Shut"]));
            // EqualTo compares gate_open with 2; since 1 ≠ 2, the failed branch "NotTwo" runs,
            // never "Two".
            Interactive<StoryQuery>(root.transform, "IsTwo", So(), ("queryParameter", "gate_open"), ("queryType", StoryStateController.QueryType.EqualTo),
                ("comparisonInt", 2), ("succeeded", branches["Two"]), ("failed", branches["NotTwo"]));
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => branches["Open"].TimesCompleted == 1 && branches["NotTwo"].TimesCompleted == 1, 5));
            Assert.Equal(0, branches["Shut"].TimesCompleted);
            Assert.Equal(0, branches["Two"].TimesCompleted);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_ObjectViewerShowsTheObjectBehindTheBlurUntilClosed()
        {
            Cameras();
            var hud = HUD.Instance;
            var root = Level();
            var so = So();
            var model = Prefab("DollModel");
            // The model prefab carries an ExaminableObject focused on its own transform. It
            // becomes the viewable prefab of the inventory object.
            With<ExaminableObject>(model, ("_focalPoint", model.transform));
            var doll = ScriptableObject.CreateInstance<InventoryObjectSO>();
            Set(doll, "_3dObjectPrefab", model);
            Set(doll, "_titleText", "DOLL");
            // This interaction is configured through a startOnUI boolean rather than the startOn
            // trigger field used by the others.
            var viewer = Interactive<ObjectViewerInteraction>(root.transform, "Doll", so, ("viewableObjectSo", doll), ("startOnUI", true));
            root.SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            Assert.True(viewer.GetComponent<InteractableObject>().OnUISelect(so.Interaction));
            // Selecting it unlocks the inventory object and switches the view to ObjectViewer
            // within the same call.
            Assert.True(doll.Unlocked);
            Assert.Equal(EGuiViewState.ObjectViewer, View);
            var dialogue = hud.InventoryObjectDialogue;
            Assert.True(EngineLoop.RunUntil(() => dialogue.Visible, 2));
            // The title field shows the asset's "DOLL" with the "InGame/Inventory/" prefix in
            // front.
            Assert.Equal("InGame/Inventory/DOLL", ((Text)Get(dialogue, "_titleText")).text);

            Click(dialogue.transform.Find("Background/CloseButton").gameObject);
            // The close button completes the interaction and hides the dialogue at once. The view
            // returns to InGame over the following steps.
            Assert.Equal(1, so.TimesCompleted);
            Assert.False(dialogue.Visible);
            Assert.True(EngineLoop.RunUntil(() => View == EGuiViewState.InGame, 2));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C4_GuiViewConfigAndMovieInteractionsHoldTheirViewWhileRunning()
        {
            Cameras();
            var hud = HUD.Instance;
            var video = MoviePlayer();
            var root = Level();
            // Kept as an object so both Set calls write into the same instance before it is stored
            // in the config asset.
            object data = new GuiViewConfigData();
            // Set is used here for its returned target. The inner call yields the state asset with
            // Tutorial written, which becomes the data's _state value.
            Set(data, "_state", Set(ScriptableObject.CreateInstance<GuiViewStateIdSO>(), "_state", EGuiViewState.Tutorial));
            Set(data, "_hud", EGuiViewOption.Hidden);
            var noHud = Set(ScriptableObject.CreateInstance<GuiViewConfigDataSO>(), "_configData", data);
            var soMovie = So();
            // The view config's asset is created inline and never read again. The test observes it
            // through view.Running and the view state.
            var view = Interactive<GuiViewConfigInteraction>(root.transform, "NoHud", So(), ("guiViewConfigDataSO", noHud));
            var movie = Interactive<MovieInteraction>(root.transform, "Intro", soMovie, ("_videoClip", new VideoClip { name = "Intro", length = 30 }));
            root.SetActive(true);

            // While the config interaction runs, the view is Tutorial and the in-game HUD panel is
            // hidden.
            Assert.True(EngineLoop.RunUntil(() => view.Running, 5));
            Assert.Equal(EGuiViewState.Tutorial, View);
            Assert.False(HudUi.InGameHudPanel.gameObject.activeSelf);
            // OnCheatEnd ends the interaction at once, restoring the InGame view and the in-game
            // HUD panel without a step.
            view.OnCheatEnd();
            Assert.Equal(EGuiViewState.InGame, View);
            Assert.True(HudUi.InGameHudPanel.gameObject.activeSelf);

            // The movie has no startOn set, yet TryCustomStart is expected to succeed. The view
            // switches to Movie in the same call.
            Assert.True(soMovie.TryCustomStart());
            Assert.Equal(EGuiViewState.Movie, View);
            Assert.True(EngineLoop.RunUntil(() => video.isPlaying, 1));
            Assert.Equal("Intro", video.clip.name);
            // The clip is 30 seconds long, but after Space the movie completes within 3 seconds,
            // so the key skips it.
            EngineLoop.PressKey(KeyCode.Space);
            Assert.True(EngineLoop.RunUntil(() => soMovie.TimesCompleted == 1, 3));
            Assert.Equal(EGuiViewState.InGame, View);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- C5 triggerables ----

        static EntityCollectionSO Collection(params EntitySO[] items)
        {
            // Wraps the given entity assets in a new collection, the form the enable and disable
            // triggerables take.
            var c = ScriptableObject.CreateInstance<EntityCollectionSO>();
            c.Items.AddRange(items);
            return c;
        }

        /// <summary>An instance of an entity placed in the level (not spawned).</summary>
        static GameObject Placed(EntitySO eso, bool active)
        {
            // Named after the asset with a "_Placed" suffix. The Entity is set while the object is
            // inactive, and the requested active state is applied last.
            var go = Inactive(eso.name + "_Placed");
            With<Entity>(go, ("entitySO", eso));
            go.SetActive(active);
            return go;
        }

        [Fact]
        public void C5_TriggerablesFiredAtAnInteractionsEndChangeTheWorld()
        {
            Cameras();
            var hud = HUD.Instance;
            var mary = Player("Mary", Vector3.zero);
            var lookout = MarkerAsset("Lookout", new Vector3(7, 0, 7));
            Markers(lookout);
            var guard = EntityAsset("Guard"); var barrel = EntityAsset("Barrel"); var corpse = EntityAsset("Corpse");
            // The Guard starts placed but inactive and the Barrel placed and active. The ambush's
            // end triggerables flip both.
            var guardGo = Placed(guard, false);
            var barrelGo = Placed(barrel, true);
            // The corpse is instantiated up front so the dispose triggerable has a live instance
            // to remove.
            corpse.Instantiate();
            var root = Level();
            var soOther = So(); var soAmbush = So();
            // Other is a UI-started interaction that is never selected; the ambush disables it.
            Delay(root.transform, "Other", soOther, InteractionTrigger.StartOnUI);
            var go = Delay(root.transform, "Ambush", soAmbush, InteractionTrigger.AutoStart, 0.2f).gameObject;
            // The ambush ends about 0.2 seconds after auto-starting. The triggerables listed here
            // are fired by its wrapper when it ends.
            go.GetComponent<Interaction>().TriggerEventsOnEnd.AddRange(new MonoBehaviour[] {
                With<EnableDisableObjects>(go, ("ESOsToEnable", Collection(guard)), ("ESOsToDisable", Collection(barrel))),
                With<TeleportTriggerable>(go, ("porteeList", new List<TeleportTriggerable.PorteeData> { new TeleportTriggerable.PorteeData { entity = mary.Entity, teleportMarker = lookout } })),
                With<DisableInteractionTriggerable>(go, ("interactionsToDisable", new List<InteractionSO> { soOther })),
                With<EntityDisposeTriggerable>(go, ("entities", new List<EntitySO> { corpse })),
                With<CompleteGameTriggerable>(go),
                With<fenlarix.rip.NotificationTriggerable>(go, ("titleText", "Ambush!"), ("bodyText", "The guard is awake.")),
                With<FadeTrigger>(go, ("fadeStyle", FadeStyle.FadeOut), ("fadeOutTime", 0.2f)) });
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => soAmbush.TimesCompleted == 1, 5));
            Assert.True(guardGo.activeSelf);
            Assert.False(barrelGo.activeSelf);
            Assert.Equal(lookout.position, mary.transform.position);
            // The disabled interaction is no longer active, so it can't be started afterwards.
            Assert.False(soOther.Interaction.Active);
            Assert.True(GameState.GameComplete);
            Assert.Equal("Ambush!", ((Text)Get(hud.MessageNotificationController, "_messageTitleText")).text);
            Assert.True(Posted(AkEventId.PLAY_HUD_NOTIFICATION_SHOW));
            EngineLoop.Run(0.5f);
            // The corpse is only gone after a further half second. By then the 0.2-second fade has
            // brought the curtain to 1.
            Assert.Null(corpse.Root);
            Assert.Equal(1f, CurtainAlpha);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C5_CharacterCameraAndHudTriggerables()
        {
            var main = Cameras();
            // A second camera is built inactive under the director's object so the switch
            // triggerable can activate it.
            var close = Inactive("CloseUp", main.transform.parent).AddComponent<Camera>();
            var hud = HUD.Instance;
            var mary = Player("Mary", Vector3.zero);
            // Searched with includeInactive true, so an inactive face component is still found.
            var face = mary.GetComponentInChildren<ConversationFace>(true);
            var cloth = Inactive("Cloak", mary.transform).AddComponent<Cloth>();
            var stage = MarkerAsset("Stage", new Vector3(2, 0, 9));
            var well = MarkerAsset("Well", new Vector3(-4, 0, -4));
            Markers(stage, well);
            // The level is launched before the triggers exist. The triggerables below act on a
            // running scene.
            Level().SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));
            // The triggerables sit on one active object. Awake runs as each is added, and the
            // 0.02-second step below lets their Start run before they fire.
            var go = new GameObject("Triggers");
            var controller = new RuntimeAnimatorController { name = "Wave" };
            var backdrop = new Texture2D(4, 4, TextureFormat.RGB24, false) { name = "Dusk" };
            // Three flags are combined and passed as a uint. The result asserted below is an
            // inactive in-game HUD panel and an active interaction panel.
            var flags = UIElementsConfig.UIElementFlags.HUD | UIElementsConfig.UIElementFlags.MousePointer | UIElementsConfig.UIElementFlags.Interactions;
            var triggers = new ITriggerable[] {
                With<AnimControllerTriggerable>(go, ("actor", mary.Entity), ("marker", stage), ("controller", controller),
                    ("triggerSequence", new[] { new AnimTriggerInfo { triggerName = "wave" } }), ("startTriggerIndex", 0)),
                With<ClothStateTriggerable>(go, ("entity", mary.Entity), ("enableCloth", false)),
                With<DisableScripts>(go, ("entity", mary.Entity)),
                With<SwitchCameraTriggerable>(go, ("switchToCamera", close)),
                With<ApplyBackdropTriggerable>(go, ("backgroundImage", backdrop)),
                With<HUDConfigTriggerable>(go, ("HUDActiveElementFlags", (uint)flags)),
                With<DumbTriggerable>(go) };
            EngineLoop.Step(0.02f);
            // Each OnTrigger must return true. The effects are read after another 0.1 seconds of
            // running.
            Assert.All(triggers, t => Assert.True(t.OnTrigger()));
            EngineLoop.Run(0.1f);

            // The anim-controller triggerable moved Mary to Stage, swapped her controller for
            // "Wave" and set the "wave" trigger parameter.
            Assert.Equal(stage.position, mary.transform.position);
            Assert.Same(controller, mary.Animator.runtimeAnimatorController);
            Assert.True(mary.Animator.GetBool("wave"));
            Assert.False(cloth.enabled);
            Assert.False(face.enabled);
            Assert.Same(close, CameraDirector.director.activeCamera);
            // Switching to the close-up camera leaves the main camera object inactive.
            Assert.False(main.gameObject.activeSelf);
            Assert.Same(backdrop, main.GetComponent<FollowCamera>().BackgroundImage);
            Assert.False(HudUi.InGameHudPanel.gameObject.activeSelf);
            Assert.True(HudUi.InteractionPanel.gameObject.activeSelf);

            // NavTargetTriggerable returns true as it starts the walk; arrival within 1 unit of
            // the Well marker is awaited separately.
            Assert.True(((ITriggerable)With<NavTargetTriggerable>(go, ("entity", mary.Entity), ("targetMarker", well))).OnTrigger());
            Assert.True(EngineLoop.RunUntil(() => Vector3.Distance(mary.transform.position, well.position) < 1f, 10));
            // CutsceneMessage with enableCloth true re-enables the cloth that
            // ClothStateTriggerable turned off above.
            Assert.True(((ITriggerable)With<CutsceneMessage>(go, ("entity", mary.Entity), ("enableCloth", true))).OnTrigger());
            EngineLoop.Run(0.1f);
            Assert.True(cloth.enabled);
            // Logged errors count here too, not only exceptions.
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void C5_TriggerableInteractionEndsOnlyWhenItsTriggerableSucceeds()
        {
            var root = Level();
            var soYes = So(); var soNo = So();
            var yes = Interactive<TriggerableInteraction>(root.transform, "Yes", soYes);
            // No InkStateTriggered value is written for Yes, and the test expects its triggerable
            // to succeed.
            yes.SetObjectToTrigger(With<TriggerOnInkState>(yes.gameObject));
            var no = Interactive<TriggerableInteraction>(root.transform, "No", soNo);
            // With InkStateTriggered false, No's triggerable refuses. The interaction must not
            // complete.
            no.SetObjectToTrigger(With<TriggerOnInkState>(no.gameObject, ("InkStateTriggered", false)));
            root.SetActive(true);

            Assert.True(EngineLoop.RunUntil(() => soYes.TimesCompleted == 1, 5));
            EngineLoop.Run(1);
            Assert.Equal(0, soNo.TimesCompleted);
            // Neither the total count nor this load's count records a completion for No after a
            // further second.
            Assert.Equal(0, soNo.Interaction.TimeCompletedThisLoad);

            // A refused trigger leaves it free to start again: once its triggerable succeeds, it runs.
            Set(no.GetComponent<TriggerOnInkState>(), "InkStateTriggered", true);
            // Once the flag flips to true, No runs and completes without being restarted by the
            // test.
            Assert.True(EngineLoop.RunUntil(() => soNo.TimesCompleted == 1, 5));
        }

        // ---- C6 markers and spawn points ----

        [Fact]
        public void C6_SceneLoadPlacesEntitiesAtTheNamedSpawnPointsMarkers()
        {
            // Mary starts far away at (50, 0, 50), so arriving at Gate shows the spawn moved her.
            var mary = Player("Mary", new Vector3(50, 0, 50));
            var gate = MarkerAsset("Gate", new Vector3(3, 0, 4));
            var well = MarkerAsset("Well", new Vector3(-2, 0, 1));
            var guardPost = MarkerAsset("GuardPost", new Vector3(6, 0, 4));
            Markers(gate, well, guardPost);
            Assert.Equal(well.position, well.Instance.transform.position);
            // A marker's instance is created at its position, with a root object named "MK_" plus
            // the marker name.
            Assert.Equal("MK_Well", well.Root.name);

            var guard = EntityAsset("Guard");
            SpawnPointAt("SP_Well", true, (mary.Entity, well));
            SpawnPointAt("SP_Gate", true, (mary.Entity, gate), (guard, guardPost));
            // The spawn point name is chosen before the level activates. Spawning happens during
            // the launch and uses "SP_Gate", not "SP_Well".
            SpawnOnSceneLoadActivator.Instance.SpawnPointName = "SP_Gate";
            Level().SetActive(true);

            Assert.True(EngineLoop.RunUntil(Launched, 5));
            Assert.Equal(gate.position, mary.transform.position);
            // The Guard had no instance before; the load spawns it at GuardPost and adds its root
            // to the actor list.
            Assert.Equal(guardPost.position, guard.Root.transform.position);
            Assert.Contains(guard.Root, ActorList.Instance.GetActorList());
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C6_WithoutANamedPointTheFirstDefaultPointWithMarkersIsUsed()
        {
            var guard = EntityAsset("Guard");
            var a = MarkerAsset("A", new Vector3(1, 0, 0));
            var b = MarkerAsset("B", new Vector3(2, 0, 0));
            Markers(a, b);
            // Traced: SP_Hidden is not a default candidate, and SP_Empty is a default candidate
            // with null spawn data. SP_Default is the first candidate with markers, so the Guard
            // lands at B.
            SpawnPointAt("SP_Hidden", false, (guard, a));
            SpawnPointAt("SP_Empty", true);
            SpawnPointAt("SP_Default", true, (guard, b));
            Level().SetActive(true);

            Assert.True(EngineLoop.RunUntil(Launched, 5));
            Assert.Equal(b.position, guard.Root.transform.position);
        }

        // ---- C7 the HUD ----

        static bool Under(Component c, Transform attach) => c && c.transform.IsChildOf(attach);

        [Fact]
        public void C7_HudBuildsEveryPanelFromItsPrefabAndStartsInGame()
        {
            Cameras();
            var hud = HUD.Instance;
            // Half a second lets the HUD build its panels before they are inspected.
            EngineLoop.Run(0.5f);
            var ui = HudUi;

            Assert.True(Under(hud.InventoryScreen, ui.InventoryAttachPoint));
            Assert.True(Under(hud.DialogueBox, ui.DialogueBoxAttachPoint));
            Assert.True(Under(hud.PotionsUI, ui.PotionsAttachPoint));
            Assert.True(Under(hud.MovieScreen, ui.MovieScreenAttachPoint));
            Assert.True(Under(hud.InGameJournalDialogue, ui.JournalDialogueAttachPoint));
            Assert.True(Under(hud.InventoryObjectDialogue, ui.InventoryObjectDialogueAttachPoint));
            Assert.True(Under(hud.CollectableObjectDialogue, ui.CollectableObjectDialogueAttachPoint));
            Assert.True(Under(hud.PauseMenuScreen, ui.PauseMenuAttachPoint));
            // The subtitle controller is read from a private HUD field.
            Assert.True(Under((Component)Get(hud, "_subtitleController"), ui.SubtitlesAttachPoint));
            Assert.NotNull(hud.TutorialDialogue);
            Assert.NotNull(hud.InteractionPanelController);

            // Once built, every overlay is closed: inventory, potions, object dialogue and the
            // dialogue panel. The game is unpaused in the InGame view.
            Assert.False(hud.InventoryScreen.Showing);
            Assert.False(hud.PotionsUI.gameObject.activeSelf);
            Assert.False(hud.InventoryObjectDialogue.Visible);
            Assert.False(ui.DialoguePanel.gameObject.activeSelf);
            Assert.False(GameState.Paused);
            Assert.Equal(EGuiViewState.InGame, View);
            Assert.True(ui.InGameHudPanel.gameObject.activeInHierarchy);
            Assert.True(ui.InteractionPanel.gameObject.activeInHierarchy);
            Assert.Equal(0, EngineLoop.ErrorCount + EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C7_HotkeysHideTheHudAndSubtitlesAndSwitchCharacter()
        {
            Cameras();
            var hud = HUD.Instance;
            var mary = Player("Mary", Vector3.zero);
            var dulac = Player("Dulac", new Vector3(3, 0, 0));
            // Each character gets an 8×8 sprite named after it, so the cameo image can be matched
            // against the leader's.
            foreach (var c in new[] { mary, dulac })
                c.CharacterImageForUI = Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false) { name = c.name + "Face" }, new Rect(0, 0, 8, 8), Vector2.zero);
            // Mary is made leader before launch, and her sprite is the first cameo shown.
            ActorList.Instance.SetLeader(mary);
            Level().SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));
            var ui = HudUi;
            Assert.Same(mary.CharacterImageForUI, ui.CameoImage.sprite);

            Key(KeyCode.H, KeyCode.LeftShift);
            Assert.False(ui.InGameHudPanel.gameObject.activeSelf);
            // Either shift works: left shift with H hides the in-game HUD panel, and right shift
            // with H shows it again.
            Key(KeyCode.H, KeyCode.RightShift);
            Assert.True(ui.InGameHudPanel.gameObject.activeSelf);

            hud.SetSubtitleText("Who goes there?");
            hud.ShowSubtitles();
            var subtitles = (GameObject)Get(Get(hud, "_subtitleController"), "_subtitlesContainerGO");
            Assert.True(subtitles.activeInHierarchy);
            // Shift with S toggles the subtitles container, so two presses return it to visible.
            Key(KeyCode.S, KeyCode.LeftShift);
            Assert.False(subtitles.activeInHierarchy);
            Key(KeyCode.S, KeyCode.LeftShift);
            Assert.True(subtitles.activeInHierarchy);

            // Control with L leaves Mary as leader; only L without a modifier switches to the next
            // character, Dulac.
            Key(KeyCode.L, KeyCode.LeftControl);
            Assert.Same(mary, ActorList.Instance.Leader);
            Key(KeyCode.L);
            Assert.Same(dulac, ActorList.Instance.Leader);
            Assert.True(Posted(AkEventId.PLAY_CAMEO_SWITCH_CHARACTER));
            // The switch sound posts at once, but the cameo sprite may take up to 2 seconds to
            // follow the new leader.
            Assert.True(EngineLoop.RunUntil(() => ui.CameoImage.sprite == dulac.CharacterImageForUI, 2));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C7_InventoryCodexAndPauseMenuOpenBehindTheCameraBlur()
        {
            Cameras();
            var hud = HUD.Instance;
            Level().SetActive(true);
            Assert.True(EngineLoop.RunUntil(Launched, 5));

            Key(KeyCode.I);
            Assert.Equal(EGuiViewState.Inventory, View);
            Assert.False(hud.InventoryScreen.Showing);
            Assert.True(EngineLoop.RunUntil(() => hud.InventoryScreen.Showing, 2));
            var blur = CameraDirector.director.activeCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            // The active camera's blur is above 8 while the inventory shows. It drops below 1 once
            // the view is back to InGame.
            Assert.True(blur.blurSize > 8f);
            hud.HideInventory();
            Assert.False(hud.InventoryScreen.Showing);
            Assert.True(EngineLoop.RunUntil(() => View == EGuiViewState.InGame, 2));
            Assert.True(blur.blurSize < 1f);

            Key(KeyCode.Escape);
            // Escape pauses the game in the same step. A second Escape unpauses it and returns to
            // InGame.
            Assert.True(GameState.Paused);
            Assert.Equal(EGuiViewState.PauseMenu, View);
            Assert.True(EngineLoop.RunUntil(() => hud.PauseMenuScreen.gameObject.activeInHierarchy, 2));
            Key(KeyCode.Escape);
            Assert.True(EngineLoop.RunUntil(() => !GameState.Paused, 2));
            Assert.Equal(EGuiViewState.InGame, View);

            // The C key opens the inventory screen on the Codex tab. The Journal button stays
            // unselected, and the Objectives panel stays hidden.
            Key(KeyCode.C);
            Assert.True(EngineLoop.RunUntil(() => hud.InventoryScreen.Showing, 2));
            var picker = (InventoryPickerController)Get(hud, "inventoryPickerController");
            // Selection is read from each picker item's private "isSelected" field, looked up by
            // its button.
            Assert.True((bool)Get(picker.PickerItemLookup[picker.CodexButton], "isSelected"));
            Assert.False((bool)Get(picker.PickerItemLookup[picker.JournalButton], "isSelected"));
            Assert.True(EngineLoop.RunUntil(() => hud.InventoryScreen.transform.Find("Content/CodexTab/Panel").gameObject.activeInHierarchy, 2));
            Assert.False(hud.InventoryScreen.transform.Find("Content/ObjectivesTab/Panel").gameObject.activeInHierarchy);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void C7_DialogueChoiceButtonsShowTheirTextsAndHideOnAChoice()
        {
            Cameras();
            var hud = HUD.Instance;
            // A short run gives the HUD time to build before the dialogue calls.
            EngineLoop.Run(0.2f);
            var ui = HudUi;
            hud.SetDialogueChoiceLeadLineText("What will you say?");
            hud.SetDialogueChoice1Text("Open the gate.");
            hud.SetDialogueChoice2Text("Go away.");
            // As asserted below, HideDialogueChoice(2) leaves the second choice button active and
            // the third inactive.
            hud.HideDialogueChoice(2);
            hud.ShowDialogueChoices();

            Assert.True(ui.DialoguePanel.gameObject.activeSelf);
            Assert.Equal("Open the gate.", ui.DialogueChoiceOneText.text);
            Assert.True(ui.DialogueChoiceTwoButton.gameObject.activeSelf);
            Assert.False(ui.DialogueChoiceThreeButton.gameObject.activeSelf);
            // The lead-line panel is checked after a further 0.2 seconds, while the choice buttons
            // are checked straight after ShowDialogueChoices.
            EngineLoop.Run(0.2f);
            Assert.True(ui.DialogueLeadLinePanel.gameObject.activeSelf);
            Assert.Equal("What will you say?", ui.DialogueLeadLineText.text);

            // Choosing the first option hides the whole dialogue panel and posts the
            // branching-select sound in the same step.
            Click(ui.DialogueChoiceOneButton.gameObject);
            Assert.False(ui.DialoguePanel.gameObject.activeSelf);
            Assert.True(Posted(AkEventId.PLAY_BRANCHING_OPTION_SELECT));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }
    }
}
