/*
 * Exercises the camera director, follow cameras, party and leader rules, character configurations,
 * click-to-move, triggerables, entity lifetimes, backdrops, scene templates and small tools by
 * building scenes in code and driving them through EngineLoop for simulated time. Shared builders
 * make cameras that carry CameraSettings, place characters as root entities with a Player
 * configuration, hand them to the ActorList singleton and fill the EntityCatalogue singleton, so
 * the party tests start from the same kind of setup. Objects are assembled, private fields are
 * written by name through Set, and only then are they switched on with SetActive(true) and the
 * loop run, so startup code sees the finished setup. Every test ends with AssertRanClean, which
 * fails the test if EngineLoop counted any exception or error during the run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.ui;
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area H: cameras, characters, entities, backdrops, scene templates and tools.</summary>
    public sealed class AreaH_CamerasCharactersTests : EngineTest
    {
        // ---- scene builders ----

        /// <summary>A camera child of the director, with its settings as the scene holds them.</summary>
        static Camera SceneCamera(string name, Transform parent, CameraSettingsSO so = null, Texture backdrop = null,
            List<Transform> show = null, List<Transform> hide = null)
        {
            // SceneCamera never activates the object itself. Only the cameras the caller switches
            // on start active; the rest are left for the director to switch to, as the cellar
            // cameras in H1 are.
            var go = Inactive(name, parent);
            var cam = go.AddComponent<Camera>();
            var settings = go.AddComponent<CameraSettings>();
            // CameraData wraps the settings asset. When no asset is passed, Settings stays null,
            // as it does for the hall cameras.
            var data = new CameraData { Settings = so };
            // Set writes the field named by the string, so a rename of that field in
            // CameraSettings has to be repeated here.
            Set(settings, "data", data);
            // Optional parts are written only when they are given, so otherwise the component
            // keeps its own defaults. H1 reads the backdrop back through the global
            // _BackgroundImage texture.
            if (backdrop) Set(settings, "backgroundImage", backdrop);
            // H1 expects objects in the show list to be switched on, and objects in the hide list
            // switched off, when this camera becomes active. The second H1 test expects hidden
            // objects to come back when the camera's collection is disabled.
            if (show != null) Set(settings, "objectsToEnable", show);
            if (hide != null) Set(settings, "objectsToDisable", hide);
            return cam;
        }

        /// <summary>
        /// A party member placed in the scene as a persistent root entity: its EntitySO (with a prefab),
        /// Character, CharacterConfig with a Player config, Animator, NavMeshAgent and movement parts.
        /// </summary>
        static Character PlaceCharacter(string name, Vector3 position, bool controllable = true)
        {
            // Each character gets its own EntitySO and Player settings asset, named after the
            // character.
            var eso = Asset<EntitySO>("ESO_" + name);
            eso.Prefab = Inactive(name + "_Prefab");
            var player = Asset<CharacterConfigSettingsSO>("CCS_" + name);
            // The controllable flag lives in the Player settings' characterInitData. H4 passes
            // false here to make a character that the actor list must refuse as leader.
            player.Settings.characterInitData.controllable = controllable;
            // The array has a slot for every ActorConfig, but only the Player slot is filled. The
            // other slots stay null until a test writes, for example, a Cutscene or Pawn asset
            // into ConfigSOs.
            var configs = new CharacterConfigSettingsSO[ActorList.numActorConfigTypes];
            configs[(int)ActorConfig.Player] = player;

            // The position is set before activation, so the character starts where Party spaces
            // it.
            var go = Inactive(name);
            go.transform.position = position;
            // The Entity is given its EntitySO before RootEntity and the movement parts are added,
            // and configSOs is written straight after CharacterConfig is added. All of this
            // happens while the object is still off.
            Set(go.AddComponent<Entity>(), "entitySO", eso);
            go.AddComponent<RootEntity>();
            go.AddComponent<Animator>();
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<LocomotionSimpleAgent>();
            go.AddComponent<CharacterMovement>();
            var character = go.AddComponent<Character>();
            Set(go.AddComponent<CharacterConfig>(), "configSOs", configs);
            // The character is activated last, once every component and field is in place.
            go.SetActive(true);
            return character;
        }

        /// <summary>Characters placed and handed to the actor list as a spawn point does, then the scene set up.</summary>
        static Character[] Party(params string[] names)
        {
            // The array keeps the order of the names, and callers index it in that order (party[0]
            // is the first name).
            var party = new Character[names.Length];
            // Characters are spaced 3 units apart along x. With two names they stand at x = 0 and
            // x = 3, which H6 relies on when it checks that nobody moved.
            for (int i = 0; i < names.Length; i++) party[i] = PlaceCharacter(names[i], new Vector3(3f * i, 0f, 0f));
            // EntitySOs are handed over in placement order, the way a spawn point would do it. H4
            // expects the first name to end up as leader.
            ActorList.Instance.AddEntities(new List<EntitySO>(System.Array.ConvertAll(party, c => c.Entity)));
            // Half a simulated second lets the actor list and the characters settle (leader,
            // follow targets) before the test looks at them.
            EngineLoop.Run(0.5f);
            return party;
        }

        /// <summary>The entity catalogue asset with the given entities and animator controllers.</summary>
        static void Catalogue(IEnumerable<Character> characters, params RuntimeAnimatorController[] controllers)
        {
            // A fresh catalogue replaces whatever EntityCatalogue.Instance held before, so each
            // call drops what an earlier call registered.
            var catalogue = ScriptableObject.CreateInstance<EntityCatalogueSO>();
            // Entity entries are keyed by the entity's own GUID string, so lookups by that GUID
            // return the same EntitySO.
            foreach (var c in characters)
                catalogue.entitySOList.Add(new EntityCatalogueData { GuidAsString = c.Entity.Id.GuidAsString, entitySO = c.Entity });
            // Controller GUIDs are "rac-" plus the controller name. A controller named Walk
            // becomes "rac-Walk", the value H7 expects in runtimeAnimatorControllerGUID.
            foreach (var rac in controllers)
                catalogue.runtimeAnimatorControllerList.Add(new RuntimeAnimatorControllerData { GuidAsString = "rac-" + rac.name, controller = rac, name = rac.name });
            EntityCatalogue.Instance.Data = catalogue;
        }

        /// <summary>
        /// A scenario can pass all its asserts and still fail here if any component threw or logged
        /// an error while the loop ran.
        /// </summary>
        static void AssertRanClean()
        {
            Assert.Equal(0, EngineLoop.ExceptionCount);
            Assert.Equal(0, EngineLoop.ErrorCount);
        }

        /// <summary>
        /// The 4x4 texture only serves as an identity: tests compare it with Assert.Same against
        /// the global _BackgroundImage texture, never its pixels.
        /// </summary>
        static Texture2D Tex(string name) => new Texture2D(4, 4, TextureFormat.RGB24, false) { name = name };

        // ---- H1 camera director ----

        [Fact]
        public void H1_SwitchCameraTriggerable_SwitchesCameraWithItsSettings()
        {
            // The prop and the wall are plain scene objects, used as the cellar camera's show and
            // hide targets.
            var prop = new GameObject("Lantern");
            var wall = new GameObject("Wall");
            var backdropA = Tex("BackdropA");
            var backdropB = Tex("BackdropB");
            // Only the cellar camera gets a settings asset, and the trigger later names that same
            // asset. The test expects the trigger to find the camera by its CameraSettingsSO.
            var soB = Asset<CameraSettingsSO>("CS_Cellar");

            var root = Inactive("Director");
            var director = root.AddComponent<CameraDirector>();
            var camA = SceneCamera("CamHall", root.transform, backdrop: backdropA);
            // The hall camera is the only one tagged MainCamera and activated before the director
            // starts, and the test expects it to become the active camera.
            camA.gameObject.tag = "MainCamera";
            camA.gameObject.AddComponent<FollowCamera>();
            var camB = SceneCamera("CamCellar", root.transform, soB, backdropB,
                show: new List<Transform> { prop.transform }, hide: new List<Transform> { wall.transform });
            // The depth of field sits on the cellar camera. After the switch, its focalTransform
            // is expected within 0.05 units of the focus object.
            var dof = camB.gameObject.AddComponent<DepthOfField>();
            camA.gameObject.SetActive(true);
            root.SetActive(true);
            // After half a second the hall camera is active and its backdrop has been published as
            // the global _BackgroundImage texture.
            EngineLoop.Run(0.5f);

            Assert.Same(camA, director.activeCamera);
            Assert.Same(backdropA, Shader.GetGlobalTexture("_BackgroundImage"));

            var focus = new GameObject("Speaker");
            focus.transform.position = new Vector3(2f, 1f, 5f);
            // Blur and brightness data are set on the director before the switch. Afterwards the
            // cellar camera's BlurOptimized must be enabled with blurSize 2, and its
            // BrightnessComponent must hold 1.5.
            director.CameraBlurData = new CameraBlurData { BlurSize = 2f, BlurIterations = 3 };
            director.CameraBrightnessData = new CameraBrightnessData { Brightness = 1.5f };
            var trigger = Inactive("SwitchToCellar");
            Set(trigger.AddComponent<SwitchCameraTriggerable>(), "switchToCameraSO", soB);
            trigger.SetActive(true);
            // The trigger is fired directly through ITriggerable instead of by any collider, and
            // it must report true.
            Assert.True(((ITriggerable)trigger.GetComponent<SwitchCameraTriggerable>()).OnTrigger());
            // The focus object and the brightness update are pushed after the trigger fires but
            // before the loop runs, so they must reach the newly chosen camera.
            director.SetFocusObject(focus);
            director.UpdateCameraBrightnessData();
            EngineLoop.Run(0.5f);

            Assert.Same(camB, director.activeCamera);
            Assert.True(camB.gameObject.activeSelf);
            Assert.False(camA.gameObject.activeSelf);
            Assert.Same(backdropB, Shader.GetGlobalTexture("_BackgroundImage"));
            // The cellar camera's show list turns the prop on and its hide list turns the wall
            // off.
            Assert.True(prop.activeSelf);
            Assert.False(wall.activeSelf);
            Assert.Same(focus.transform, director.FocusTarget);
            Assert.InRange(Vector3.Distance(dof.focalTransform.position, focus.transform.position), 0f, 0.05f);
            var blur = camB.GetComponent<BlurOptimized>();
            Assert.True(blur.enabled);
            Assert.Equal(2f, blur.blurSize);
            Assert.Equal(1.5f, (float)Get(camB.GetComponent<BrightnessComponent>(), "brightness"));
            AssertRanClean();
        }

        /// <summary>
        /// The director owns two cameras. A CameraCollection holds a third one outside the
        /// director, and a CameraSwitcher listens for the B key.
        /// </summary>
        [Fact]
        public void H1_BKeyCyclesCamerasAndDisabledCollectionGivesBackItsCamera()
        {
            var wall = new GameObject("Wall");
            var root = Inactive("Director");
            var director = root.AddComponent<CameraDirector>();
            var hall = SceneCamera("CamHall", root.transform);
            hall.gameObject.tag = "MainCamera";
            var stair = SceneCamera("CamStair", root.transform);
            hall.gameObject.SetActive(true);
            stair.gameObject.SetActive(true);
            var cellarSet = Inactive("CellarCameras");
            cellarSet.AddComponent<CameraCollection>();
            // The cellar camera sits under the collection, not under the director, and hides the
            // wall while it is active.
            var cellar = SceneCamera("CamCellar", cellarSet.transform, hide: new List<Transform> { wall.transform });
            var switcher = Inactive("Switcher");
            switcher.AddComponent<CameraSwitcher>();
            foreach (var go in new[] { root, cellarSet, switcher }) go.SetActive(true);
            EngineLoop.Run(0.5f);
            Assert.Same(hall, director.activeCamera);

            // Each B press moves to the next director camera. Two presses go hall, stair, hall, so
            // the collection's camera is not part of this cycle.
            EngineLoop.PressKey(KeyCode.B);
            EngineLoop.Run(0.1f);
            Assert.Same(stair, director.activeCamera);
            EngineLoop.PressKey(KeyCode.B);
            EngineLoop.Run(0.1f);
            Assert.Same(hall, director.activeCamera);

            // A camera the director does not know is refused, and the hall camera stays active.
            director.SetActiveCamera(new GameObject("Stray").AddComponent<Camera>());
            EngineLoop.Run(0.1f);
            Assert.Same(hall, director.activeCamera);
            // A collection camera can still be chosen explicitly, and choosing it applies its hide
            // list.
            director.SetActiveCamera(cellar);
            EngineLoop.Run(0.1f);
            Assert.Same(cellar, director.activeCamera);
            Assert.False(wall.activeSelf);

            // Disabling the collection undoes that camera's hide list (the wall comes back). The
            // director then falls back to the hall camera and switches it on again.
            cellarSet.SetActive(false);
            EngineLoop.Run(0.1f);
            Assert.True(wall.activeSelf);
            Assert.Same(hall, director.activeCamera);
            Assert.True(hall.gameObject.activeSelf);

            // A camera handed in by another part is set up as the director's own, then switched to.
            var deck = new GameObject("CamDeck").AddComponent<Camera>();
            // With false, the added camera stays inactive. It still gets a CameraSettings and can
            // be found by its object name through GetCamera.
            director.AddCamera(deck, false);
            Assert.False(deck.gameObject.activeSelf);
            Assert.NotNull(deck.GetComponent<CameraSettings>());
            Assert.Same(deck, director.GetCamera("CamDeck"));
            director.SetActiveCamera(deck);
            EngineLoop.Run(0.1f);
            Assert.Same(deck, director.activeCamera);
            Assert.True(deck.gameObject.activeSelf);
            AssertRanClean();
        }

        // ---- H4 party ----

        [Fact]
        public void H4_ActorList_KeepsPartySwitchesLeaderAndRestoresSave()
        {
            var party = Party("Mary", "Dulac");
            Character mary = party[0], dulac = party[1];
            var list = ActorList.Instance;
            // The first placed character leads, and the follower's CharacterMovement.Leader points
            // at the leader's transform.
            Assert.Same(mary, list.Leader);
            Assert.Same(mary.transform, dulac.CharacterMovement.Leader);
            Assert.Equal(2, list.GetCharacterList().Count);

            // SwitchCharacter returns the new leader. The old leader now follows it, and the new
            // leader's own Leader is null.
            Assert.Same(dulac, list.SwitchCharacter());
            Assert.Same(dulac, list.Leader);
            Assert.Same(dulac.transform, mary.CharacterMovement.Leader);
            Assert.Null(dulac.CharacterMovement.Leader);

            // The save is taken while the second character leads and the first stands at (5, 0,
            // 1).
            mary.transform.position = new Vector3(5f, 0f, 1f);
            SaveDataManager.Instance.Save();

            // Leader and position are changed after saving, so the load has to restore both of
            // them.
            list.SetLeader(mary);
            mary.transform.position = new Vector3(-4f, 0f, 0f);
            // The catalogue is filled with the party before the save is read back and Load runs.
            Catalogue(party);
            SaveDataManager.Instance.ReadSaveData();
            // The flag is set before Load. The assertions then expect the saved leader, the saved
            // position and an unchanged party size.
            ActorList.LoadActorListFromSaveGameOnNextSceneLaunch = true;
            list.Load();

            Assert.Same(dulac, list.Leader);
            Assert.Equal(new Vector3(5f, 0f, 1f), mary.transform.position);
            Assert.Equal(2, list.GetCharacterList().Count);
            AssertRanClean();
        }

        [Fact]
        public void H4_LeaderRules_OnlyPlayableLeadAndLockedConfigWaits()
        {
            var party = Party("Mary", "Dulac");
            Character mary = party[0], dulac = party[1];
            // A third character whose Player settings are not controllable. It is added straight
            // to the actor list with AddEntity instead of through Party.
            var fey = PlaceCharacter("Fey", new Vector3(-3f, 0f, 0f), controllable: false);
            var list = ActorList.Instance;
            list.AddEntity(fey.Entity);
            // The second character gets Cutscene and Pawn assets, so switches to those
            // configurations have settings to apply.
            foreach (var config in new[] { ActorConfig.Cutscene, ActorConfig.Pawn })
                dulac.CharacterConfig.ConfigSOs[(int)config] = Asset<CharacterConfigSettingsSO>("CCS_" + config);

            // The uncontrollable character is refused as leader. SwitchCharacter cycles through
            // the two playable ones only: second, then first.
            Assert.False(list.SetLeader(fey));
            Assert.Same(dulac, list.SwitchCharacter());
            Assert.Same(mary, list.SwitchCharacter());

            // Locking Cutscene holds the character there, so the Player request that follows has
            // no visible effect.
            list.UpdateActorCharacterConfig(dulac.Entity, ActorConfig.Cutscene, CharacterConfig.Action.Lock);
            list.UpdateActorCharacterConfig(dulac.Entity, ActorConfig.Player);
            Assert.Equal(ActorConfig.Cutscene, dulac.CharacterConfig.Config);
            // The Unlock alone brings the character to Player, with no new request. The test
            // expects the request made while locked to be applied at that point.
            list.UpdateActorCharacterConfig(dulac.Entity, ActorConfig.Cutscene, CharacterConfig.Action.Unlock);
            Assert.Equal(ActorConfig.Player, dulac.CharacterConfig.Config);

            // As a Pawn, the second character cannot lead. SwitchCharacter keeps returning the
            // first character, and the Pawn no longer follows anyone.
            list.UpdateActorCharacterConfig(dulac.Entity, ActorConfig.Pawn);
            Assert.False(list.SetLeader(dulac));
            Assert.Same(mary, list.SwitchCharacter());
            Assert.Null(dulac.CharacterMovement.Leader);
            AssertRanClean();
        }

        // ---- H2 follow cameras ----

        /// <summary>An inactive camera object with a follow camera of type T in the given tracking mode.</summary>
        static T FollowCam<T>(string name, Vector3 position, EPanCameraTracking mode) where T : Component
        {
            // Set hands back the component it wrote to, so the tracking mode is in place before
            // the caller switches the object on.
            var go = Inactive(name);
            go.transform.position = position;
            go.AddComponent<Camera>();
            return Set(go.AddComponent<T>(), "PanCameraTracking", mode);
        }

        /// <summary>
        /// Four camera styles watch one walking leader: a dolly camera, a legacy pan camera, a
        /// third-person chase camera and a camera aligned to a marker.
        /// </summary>
        [Fact]
        public void H2_FollowCameras_TrackTheWalkingLeader()
        {
            var mary = Party("Mary")[0];
            var dolly = FollowCam<FollowCamera>("DollyCam", new Vector3(0f, 5f, -10f), EPanCameraTracking.Dolly);
            var dollyGo = dolly.gameObject;
            // The dolly may travel up to 10 units either way along x, with an immobile zone of 1
            // unit on each side.
            dolly.DollyCameraLimitInOneDirection = new Vector3(10f, 0f, 0f);
            dolly.DollyCameraLimitInOtherDirection = new Vector3(-10f, 0f, 0f);
            dolly.DollyCameraImmobileZoneInOneDirection = new Vector3(1f, 0f, 0f);
            dolly.DollyCameraImmobileZoneInOtherDirection = new Vector3(-1f, 0f, 0f);
            var panGo = FollowCam<FollowCameraLegacy>("PanCam", new Vector3(0f, 3f, -8f), EPanCameraTracking.Normal).gameObject;
            var chase = Inactive("ChaseCam");
            chase.AddComponent<ThirdPersonCamera>();
            var aligned = new GameObject("ShotCam");
            var mark = new GameObject("ShotMark");
            mark.transform.position = new Vector3(1f, 2f, -3f);
            var align = Inactive("Align").AddComponent<AlignCameraToTarget>();
            // The aligned camera is meant to stand on the marker and look at the leader.
            align.cameraToAlign = aligned; align.cameraLocation = mark; align.cameraTarget = mary.gameObject;
            foreach (var go in new[] { dollyGo, panGo, chase, align.gameObject }) go.SetActive(true);
            EngineLoop.Run(0.2f);
            // The aligned camera lands exactly on the marker and faces the leader to within 1
            // degree.
            Assert.Equal(mark.transform.position, aligned.transform.position);
            Assert.True(Vector3.Angle(aligned.transform.forward, mary.transform.position - mark.transform.position) < 1f);

            var spot = new GameObject("Spot").transform;
            spot.position = new Vector3(6f, 0f, 0f);
            // SetTargetPoint must accept the spot. The leader then walks from x = 0 toward x = 6
            // for three simulated seconds.
            Assert.True(mary.CharacterMovement.SetTargetPoint(spot));
            EngineLoop.Run(3f);

            float x = mary.transform.position.x;
            // The leader is expected to stop within a unit short of the spot, somewhere from x = 5
            // to x = 6.
            Assert.InRange(x, 5f, 6f);
            // The dolly is expected to trail the leader by the 1-unit immobile zone. A leader at x
            // = 5.6 puts the dolly at 4.6, compared to three decimals.
            Assert.Equal(x - 1f, dollyGo.transform.position.x, 3);
            // The pan camera turns to face the leader, and the chase camera stays within 1 unit of
            // the leader's x.
            Assert.True(Vector3.Angle(panGo.transform.forward, mary.transform.position - panGo.transform.position) < 1f);
            Assert.InRange(chase.transform.position.x, x - 1f, x + 1f);
            AssertRanClean();
        }

        /// <summary>
        /// The pan camera shifts its vanishing point, capped at 0.1, while the dolly is capped at 2
        /// units either way along x.
        /// </summary>
        [Fact]
        public void H2_PanCameraStopsAtPanLimitAndDollyAtItsLimit()
        {
            var mary = Party("Mary")[0];
            var pan = FollowCam<FollowCamera>("PanCam", new Vector3(0f, 1f, -10f), EPanCameraTracking.OffsetVanishingPoint);
            pan.CameraPanLimit = 0.1f;
            var dolly = FollowCam<FollowCameraLegacy>("DollyCam", new Vector3(0f, 5f, -10f), EPanCameraTracking.Dolly);
            dolly.DollyCameraLimitInOneDirection = new Vector3(2f, 0f, 0f);
            dolly.DollyCameraLimitInOtherDirection = new Vector3(-2f, 0f, 0f);
            pan.gameObject.SetActive(true);
            dolly.gameObject.SetActive(true);
            EngineLoop.Run(0.2f);
            // With the leader straight ahead, the vanishing-point offset starts at 0.
            Assert.Equal(0f, pan.CurrentOffsetVanishingPointValue, 3);

            // The leader is teleported to x = 12, far past both caps.
            mary.transform.position = new Vector3(12f, 0f, 0f);
            EngineLoop.Run(1f);
            // The offset moves gradually: about -0.05 after one second, then it holds at -0.1 (the
            // negative of the 0.1 limit) after three seconds in all.
            Assert.Equal(-0.05f, pan.CurrentOffsetVanishingPointValue, 2);
            EngineLoop.Run(2f);
            Assert.Equal(-0.1f, pan.CurrentOffsetVanishingPointValue, 3);
            // The offset shows up in the projection matrix's horizontal off-centre term, element
            // [0, 2], which must no longer be 0.
            Assert.NotEqual(0f, pan.GetComponent<Camera>().projectionMatrix[0, 2]);
            // The dolly stops at its 2-unit limit instead of following to x = 12.
            Assert.Equal(2f, dolly.transform.position.x, 3);
            AssertRanClean();
        }

        // ---- H3 panoramic screenshot ----

        [Fact]
        public void H3_ShiftZ_WritesPanoramicScreenshotAndMeta()
        {
            // The screenshots folder is created relative to the working directory, and exactly one
            // PNG is expected in it afterwards.
            Directory.CreateDirectory("screenshots");
            var mary = Party("Mary")[0];
            // A renderer on the leader is checked after the capture, so the screenshot must leave
            // scene renderers enabled.
            var body = mary.gameObject.AddComponent<MeshRenderer>();
            var root = Inactive("Director");
            root.AddComponent<CameraDirector>();
            var shot = root.AddComponent<PanScreenshot>();
            // A multiplier of 1 keeps the width tied to the 1920 base used below.
            Set(shot, "ScreenshotSizeMultiplier", 1);
            var cam = SceneCamera("CamHall", root.transform);
            // The camera's settings select vanishing-point tracking, and its FollowCamera caps the
            // pan at 0.1.
            Set(cam.GetComponent<CameraSettings>(), "panCameraTracking", EPanCameraTracking.OffsetVanishingPoint);
            var follow = cam.gameObject.AddComponent<FollowCamera>();
            follow.CameraPanLimit = 0.1f;
            root.SetActive(true);
            EngineLoop.Run(0.5f);

            // Shift is held while Z is pressed and the loop runs. Shift is released only after the
            // capture.
            EngineLoop.HoldKey(KeyCode.LeftShift, true);
            EngineLoop.PressKey(KeyCode.Z);
            EngineLoop.Run(0.5f);
            EngineLoop.HoldKey(KeyCode.LeftShift, false);

            var png = Assert.Single(Directory.GetFiles("screenshots", "*.png"));
            // Expected width is 1920 times (1 + stitch point), truncated. A stitch point of 0.25
            // would give 2400. The width > 1920 check requires a positive stitch point.
            int width = (int)(1920 * (1f + follow.GetScreenStitchPointForScreenshot(cam)));
            // The file name must carry the camera name and the size as width x 1080.
            Assert.Contains("_CamHall_", png);
            Assert.Contains("_" + width + "x1080_", png);
            Assert.True(width > 1920);
            // A ".meta" file beside the PNG holds CameraMetaSaveData as JSON, including the pan
            // limit in use.
            var meta = JsonUtility.FromJson<CameraMetaSaveData>(File.ReadAllText(png + ".meta"));
            Assert.Equal(0.1f, meta.CameraPanLimit);
            Assert.True(body.enabled);
            AssertRanClean();
        }

        // ---- H5 character configuration ----

        [Fact]
        public void H5_CharacterConfig_SwitchesComponentsPerConfig()
        {
            var mary = Party("Mary")[0];
            var body = new GameObject("Body").AddComponent<MeshRenderer>();
            // The renderer sits on a child, so the configuration has to reach renderers below the
            // character, not only on its root.
            body.transform.SetParent(mary.transform, false);
            var cutscene = Asset<CharacterConfigSettingsSO>("CCS_Mary_Cutscene");
            // The Cutscene settings switch off the NavMeshAgent, CharacterMovement and renderers.
            cutscene.Settings.navMeshAgent_active = false;
            cutscene.Settings.characterMovement_active = false;
            cutscene.Settings.renderer_active = false;
            mary.CharacterConfig.ConfigSOs[(int)ActorConfig.Cutscene] = cutscene;

            // UpdateActorCharacterConfig reports true, and the three parts are off at once, with
            // no loop run in between.
            Assert.True(ActorList.Instance.UpdateActorCharacterConfig(mary.Entity, ActorConfig.Cutscene));
            Assert.Equal(ActorConfig.Cutscene, mary.CharacterConfig.Config);
            Assert.False(mary.Agent.enabled);
            Assert.False(mary.CharacterMovement.enabled);
            Assert.False(body.enabled);

            // Going back to Player switches all three on again.
            ActorList.Instance.UpdateActorCharacterConfig(mary.Entity, ActorConfig.Player);
            Assert.True(mary.Agent.enabled);
            Assert.True(mary.CharacterMovement.enabled);
            Assert.True(body.enabled);

            // A crate uses the simple configuration: renderer off and no NavMeshObstacle.
            var simple = Asset<CharacterConfigSettingsSimpleSO>("CCSS_Crate");
            simple.Settings.renderer_active = false;
            simple.Settings.navMeshObstacle_active = false;
            var crate = Inactive("Crate");
            var crateBody = crate.AddComponent<MeshRenderer>();
            Set(crate.AddComponent<CharacterConfigSimple>(), "config", simple);
            // Activation alone applies the simple configuration. The test never adds the
            // MeshCollider or ShadowDuper, yet both must exist and be enabled afterwards, while no
            // NavMeshObstacle may exist.
            crate.SetActive(true);
            Assert.False(crateBody.enabled);
            Assert.True(crate.GetComponent<MeshCollider>().enabled);
            Assert.True(crate.GetComponent<ShadowDuper>().enabled);
            Assert.Null(crate.GetComponent<NavMeshObstacle>());
            AssertRanClean();
        }

        // ---- H6 click-to-move and following ----

        /// <summary>Mary and Dulac, a director with its camera, and a floor the mouse ray hits at (4, 0, 6).</summary>
        static Character[] ClickScene()
        {
            // The director's only camera stands at (0, 10, -10) looking over the floor.
            var party = Party("Mary", "Dulac");
            var root = Inactive("Director");
            root.AddComponent<CameraDirector>();
            SceneCamera("Cam", root.transform).transform.position = new Vector3(0f, 10f, -10f);
            root.SetActive(true);
            // The floor is on the Floor layer, and EngineLoop is given a ray hit on its collider
            // at (4, 0, 6). The H6 clicks take their target from that hit.
            var floor = new GameObject("Floor") { layer = LayerMask.NameToLayer("Floor") };
            EngineLoop.SetRaycastHit(new RaycastHit { collider = floor.AddComponent<MeshCollider>(), point = new Vector3(4f, 0f, 6f) });
            EngineLoop.Run(0.2f);
            return party;
        }

        [Fact]
        public void H6_ClickOnFloor_WalksLeaderAndFollowerTrails()
        {
            var party = ClickScene();
            Character mary = party[0], dulac = party[1];

            // One left click at this screen position, then four seconds to walk.
            EngineLoop.SetMousePosition(new Vector3(1200f, 300f, 0f));
            EngineLoop.PressMouseButton(0);
            EngineLoop.Run(4f);

            // The leader must end within 0.51 units of (4, 0, 6).
            Assert.InRange(Vector3.Distance(mary.transform.position, new Vector3(4f, 0f, 6f)), 0f, 0.51f);
            // The follower keeps its seperation distance from the leader, allowed to close in by
            // up to 0.1 or stretch out by up to 0.01.
            float gap = dulac.CharacterMovement.seperation;
            Assert.InRange(Vector3.Distance(dulac.transform.position, mary.transform.position), gap - 0.1f, gap + 0.01f);
            // A single click only walks.
            Assert.True(mary.Locomotion.speedController.walkOnly);
            AssertRanClean();
        }

        [Fact]
        public void H6_ClickRules_BlockedOrFollowerIgnoresClickDoubleClickRuns()
        {
            var party = ClickScene();
            Character mary = party[0], dulac = party[1];
            // Party placed the leader at the origin and the follower at (3, 0, 0). With movement
            // blocked, the click must leave both exactly there.
            var dulacAt = dulac.transform.position;
            mary.Locomotion.MovementBlocked = true;
            EngineLoop.PressMouseButton(0);
            EngineLoop.Run(1f);
            Assert.Equal(Vector3.zero, mary.transform.position);
            Assert.Equal(dulacAt, dulac.transform.position);

            mary.Locomotion.MovementBlocked = false;
            // Two presses 0.1 seconds apart count as a double click. The leader then runs
            // (walkOnly false) and still arrives within 0.51 units.
            EngineLoop.PressMouseButton(0);
            EngineLoop.Step(0.1f);
            EngineLoop.PressMouseButton(0);
            EngineLoop.Run(3f);
            Assert.False(mary.Locomotion.speedController.walkOnly);
            Assert.InRange(Vector3.Distance(mary.transform.position, new Vector3(4f, 0f, 6f)), 0f, 0.51f);
            AssertRanClean();
        }

        // ---- H7 character triggerables ----

        [Fact]
        public void H7_RosterAnimatorAndRigTriggerables_ApplyToTheParty()
        {
            var party = Party("Mary", "Dulac");
            Character mary = party[0], dulac = party[1];
            // Both controllers go into the catalogue with the party, so their GUIDs are "rac-Walk"
            // and "rac-Limp".
            var walk = new RuntimeAnimatorController { name = "Walk" };
            var limp = new RuntimeAnimatorController { name = "Limp" };
            Catalogue(party, walk, limp);
            mary.CharacterConfig.ConfigSOs[(int)ActorConfig.Pawn] = Asset<CharacterConfigSettingsSO>("CCS_Pawn");
            // The marker is the teleport target for the new leader, at (10, 0, 2).
            var gate = ScriptableObject.CreateInstance<MarkerSO>().Init(new MarkerData { name = "Gate", pos = new Vector3(10f, 0f, 2f) });

            var rosterGo = Inactive("Roster");
            var roster = rosterGo.AddComponent<CharacterRoster>();
            // The roster makes the second character a controllable leader with the walk
            // controller, teleported to the marker. It turns the first character into a Pawn.
            Set(roster, "characterTraits", new List<CharacterRoster.CharacterTraitData> {
                new CharacterRoster.CharacterTraitData { entity = dulac.Entity, actorConfig = ActorConfig.Player, controller = walk,
                    teleportMarker = gate, controllable = true, isLeader = true },
                new CharacterRoster.CharacterTraitData { entity = mary.Entity, actorConfig = ActorConfig.Pawn } });
            var animatorsGo = Inactive("Animators");
            // The animator collection gives the first character the limp controller.
            var animators = Asset<AnimatorCollectionSO>("AC_Limp");
            animators.Items.Add(new AnimatorData { Entity = mary.Entity, Controller = limp });
            Set(animatorsGo.AddComponent<SetAnimator>(), "collection", animators);
            // A bone named Human_RightHand is placed under the first character as the rig's attach
            // point.
            var hand = new GameObject("Human_RightHand").transform;
            hand.SetParent(mary.transform, false);
            var lantern = new GameObject("Lantern");
            var rigGo = Inactive("LanternRig");
            var rig = rigGo.AddComponent<RigAttachPoints>();
            Set(rig, "entity", mary.Entity);
            // With attachAtStartup false, the lantern stays where it is until the rig is
            // triggered.
            Set(rig, "attachments", new List<RigAttachPoints.RigAttachment> { new RigAttachPoints.RigAttachment { offsetPosition = new Vector3(0f, 0.1f, 0f), attachAtStartup = false } });
            Set(rig.Attachments[0], "item", lantern);
            foreach (var go in new[] { rosterGo, animatorsGo, rigGo }) go.SetActive(true);
            EngineLoop.Run(0.2f);

            // Each triggerable is fired once and must report true. The results are checked after a
            // short run.
            Assert.True(((ITriggerable)roster).OnTrigger());
            Assert.True(((ITriggerable)animatorsGo.GetComponent<SetAnimator>()).OnTrigger());
            Assert.True(((ITriggerable)rig).OnTrigger());
            EngineLoop.Run(0.2f);

            var list = ActorList.Instance;
            Assert.Same(dulac, list.Leader);
            Assert.Equal(new Vector3(10f, 0f, 2f), dulac.transform.position);
            // The assigned controller's name ends in "(Clone)", so the characters get copies
            // rather than the catalogue assets.
            Assert.Equal("Walk(Clone)", dulac.Animator.runtimeAnimatorController.name);
            // The controller's catalogue GUID is recorded on the character's configuration.
            Assert.Equal("rac-Walk", dulac.CharacterConfig.runtimeAnimatorControllerGUID);
            Assert.Equal(ActorConfig.Pawn, mary.CharacterConfig.Config);
            // As a Pawn, the first character is not controllable and follows no leader.
            Assert.False(mary.controllable);
            Assert.Null(mary.CharacterMovement.Leader);
            Assert.Equal("Limp(Clone)", mary.Animator.runtimeAnimatorController.name);
            // The lantern is reparented to the hand bone with exactly the 0.1 upward offset.
            Assert.Same(hand, lantern.transform.parent);
            Assert.Equal(new Vector3(0f, 0.1f, 0f), lantern.transform.localPosition);
            AssertRanClean();
        }

        // ---- H8 entities ----

        static int LiveInstances(EntitySO so) => Object.FindObjectsOfType<Entity>().Count(e => e.so == so);

        /// <summary>
        /// LiveInstances counts Entity components whose so is the given EntitySO. The test expects
        /// at most one live object per EntitySO, whether it is listed by two collections or also
        /// placed in the scene.
        /// </summary>
        [Fact]
        public void H8_Entities_OneLiveInstanceEachFoundByGuid()
        {
            // The GUID lookup must return the very asset loaded by name from Resources.
            var mic = EntityCatalogue.Instance.GetEntitySO("9f1c2a7e4b3d4c8a8e5f0a1b2c3d4e10");
            Assert.Same(Resources.Load<EntitySO>("ESO_BoomMic"), mic);
            // Both collections list the same EntitySO and are switched on one after the other.
            var props = Asset<EntityCollectionSO>("EC_Props");
            props.Items.Add(mic);
            var first = Inactive("PropsA");
            Set(first.AddComponent<EntityCollection>(), "collection", props);
            var second = Inactive("PropsB");
            Set(second.AddComponent<EntityCollection>(), "collection", props);
            first.SetActive(true);
            second.SetActive(true);
            // A root entity is also placed in the scene for the same EntitySO, making a third
            // claim on it.
            var placed = Inactive("BoomMicPlaced");
            Set(placed.AddComponent<Entity>(), "entitySO", mic);
            placed.AddComponent<RootEntity>();
            placed.SetActive(true);
            EngineLoop.Run(0.1f);

            // Only one instance is live, the EntitySO reports a Root, and the placed duplicate no
            // longer exists (a destroyed Unity object compares false).
            Assert.Equal(1, LiveInstances(mic));
            Assert.True(mic.Root);
            Assert.False(placed);

            // Object.Destroy takes effect at the end of the frame, hence the run after each call.
            // The instance survives while one collection still lists it and goes away, with Root
            // cleared, once both are gone.
            Object.Destroy(first);
            EngineLoop.Run(0.1f);
            Assert.Equal(1, LiveInstances(mic));
            Object.Destroy(second);
            EngineLoop.Run(0.1f);
            Assert.Equal(0, LiveInstances(mic));
            Assert.False(mic.Root);
            AssertRanClean();
        }

        // ---- H9 backdrops and shadows ----

        [Fact]
        public void H9_BackdropsFollowCameraAndShadowsAndNightApply()
        {
            var whitebox = new Material(Shader.Find("Standard")) { name = "Whitebox" };
            var painted = new Material(Shader.Find("Standard")) { name = "Painted" };
            var setGo = Inactive("Set");
            var set = setGo.AddComponent<MeshRenderer>();
            // The set starts with the whitebox material. The environment component swaps in the
            // painted material and keeps the whitebox as its fallback.
            set.sharedMaterials = new[] { whitebox };
            var backdrop = setGo.AddComponent<SetupEnvironmentMaterial>();
            backdrop.FallbackMaterial = whitebox;
            backdrop.MaterialToApply = painted;
            setGo.SetActive(true);
            var root = Inactive("Director");
            var director = root.AddComponent<CameraDirector>();
            var hall = SceneCamera("CamHall", root.transform);
            hall.gameObject.tag = "MainCamera";
            var plain = SceneCamera("CamPlain", root.transform);
            // The plain camera has its backdrop disabled.
            Set(plain.GetComponent<CameraSettings>(), "enableBackdrop", false);
            root.SetActive(true);

            var projector = new GameObject("ShadowProjector").AddComponent<DynamicShadowProjector.DrawMultipleTargetObjects>();
            var lamp = new GameObject("Lamp").transform;
            // The shadow projector starts with one target of its own, the lamp.
            projector.ShadowTargets = new List<Transform> { lamp };
            var villager = Inactive("Villager");
            var skeleton = Asset<Spine.Unity.SkeletonDataAsset>("Villager_SkeletonData");
            villager.AddComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset = skeleton;
            // A skinned character with a ShadowDuper is expected to gain a shadow child.
            villager.AddComponent<ShadowDuper>();
            villager.SetActive(true);
            // Party runs the loop, and by then the hall camera is active and the painted material
            // is applied.
            var party = Party("Mary", "Dulac");
            Assert.Same(painted, set.sharedMaterials[0]);

            // Switching to the camera without a backdrop puts the whitebox fallback back.
            director.SetActiveCamera(plain);
            EngineLoop.Run(0.1f);
            Assert.Same(whitebox, set.sharedMaterials[0]);
            // The party's transforms are appended after the lamp, in party order.
            Assert.Equal(new[] { lamp, party[0].transform, party[1].transform }, projector.ShadowTargets);
            // The duplicated shadow is a child named SpineShadow on the NPCCharacter layer and
            // uses the same skeleton data.
            var shadow = villager.transform.Find("SpineShadow");
            Assert.Equal(LayerMask.NameToLayer("NPCCharacter"), shadow.gameObject.layer);
            Assert.Same(skeleton, shadow.GetComponent<Spine.Unity.SkeletonAnimation>().SkeletonDataAsset);

            var props = new GameObject("Props");
            var crate = new GameObject("Crate").AddComponent<MeshRenderer>();
            crate.transform.SetParent(props.transform);
            // The crate has alpha 0.5 and the coat has alpha 1, so the night check can tell colour
            // from alpha.
            crate.sharedMaterials = new[] { new Material(whitebox) { color = new Color(1f, 1f, 1f, 0.5f) } };
            var coat = new GameObject("Coat").AddComponent<SkinnedMeshRenderer>();
            coat.transform.SetParent(party[0].transform);
            coat.sharedMaterials = new[] { new Material(whitebox) { color = Color.white } };
            var night = Inactive("Night").AddComponent<NightScript>();
            night.NightColour = new Color(0.1f, 0.1f, 0.4f);
            night.nightpath = "Lightmaps/Night/";
            night.propsContainerGameObject = props;
            night.gameObject.SetActive(true);
            // SendMessage("Apply") calls the method named Apply on the night object's components.
            night.SendMessage("Apply");
            // RGB is replaced by the night colour while alpha is kept: the crate becomes (0.1,
            // 0.1, 0.4, 0.5) and the coat keeps alpha 1.
            Assert.Equal(new Color(0.1f, 0.1f, 0.4f, 0.5f), crate.material.color);
            Assert.Equal(new Color(0.1f, 0.1f, 0.4f, 1f), coat.material.color);
            // Applying night leaves exactly one lightmap, which the night component loads from its
            // nightpath.
            Assert.Single(LightmapSettings.lightmaps);
            AssertRanClean();
        }

        // ---- H10 scene templates ----

        [Fact]
        public void H10_SceneTemplate_CreatesBaseSceneWithItsObjects()
        {
            var template = Asset<SceneTemplateSO>("ST_Base");
            Set(template, "sceneType", SceneTemplateType.Base);
            Set(template, "prefabs", new List<GameObject> { Resources.Load<GameObject>("Prefabs/Entities/BoomMic") });
            // The active scene is remembered, because creating the template's scene must not
            // change which scene is active.
            var prior = SceneManager.GetActiveScene();

            template.CreateScene("Forest_Ch2", "Assets/Scenes/Forest_Ch2.unity");

            Assert.Equal(prior, SceneManager.GetActiveScene());
            var roots = SceneManager.GetSceneByName("Forest_Ch2").GetRootGameObjects();
            // Root objects must appear in exactly this order, with the prefab instance last. The
            // indexes used below depend on that order.
            Assert.Equal(new[] { "Interactions", "Forest_Ch2_Spawn", "Forest_Ch2_Director", "Forest_Ch2_Markers", "Forest_Ch2_Lights",
                "Forest_Ch2_SceneSettings", "Forest_Ch2_ShadowProjector", "Props", "Wwise", "BoomMic(Clone)" }, roots.Select(r => r.name));
            // The director root also carries a PanScreenshot, and its main_camera child is tagged
            // MainCamera and has a FollowCamera.
            var director = roots[2].GetComponent<CameraDirector>();
            Assert.NotNull(roots[2].GetComponent<PanScreenshot>());
            var main = roots[2].transform.Find("main_camera");
            Assert.Equal("MainCamera", main.tag);
            Assert.NotNull(main.GetComponent<FollowCamera>());
            // After a run, the director has picked the template's main camera.
            EngineLoop.Run(0.5f);
            Assert.Same(main.GetComponent<Camera>(), director.activeCamera);
            AssertRanClean();
        }

        [Fact]
        public void H10_TimelineTemplate_CreatesAnEmptyTimelineWithItsTools()
        {
            var template = Asset<SceneTemplateSO>("ST_Timeline");
            Set(template, "sceneType", SceneTemplateType.Timeline);
            template.CreateScene("Chapel_Ch3_Timeline", "Assets/Scenes/Chapel_Ch3_Timeline.unity");
            EngineLoop.Run(0.1f);

            var roots = SceneManager.GetSceneByName("Chapel_Ch3_Timeline").GetRootGameObjects();
            // A timeline template creates three roots: the timeline with its tools, the
            // interactions manager, and a cameras root holding a CameraCollection.
            Assert.Equal(new[] { "Chapel_Ch3_Timeline_Timeline", "Interactions", "Chapel_Ch3_Timeline_Cameras" }, roots.Select(r => r.name));
            var timeline = (UnityEngine.Timeline.TimelineAsset)roots[0].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset;
            // The timeline asset starts with no tracks.
            Assert.Empty(timeline.GetRootTracks());
            Assert.NotNull(roots[0].GetComponent<TalvozaTimeLineSetupTools>());
            Assert.NotNull(roots[0].GetComponent<InkTimelineStoryImporter>());
            Assert.NotNull(roots[1].GetComponent<InteractionManager>());
            Assert.NotNull(roots[2].GetComponent<CameraCollection>());
            AssertRanClean();
        }

        // ---- H11 tools ----

        [Fact]
        public void H11_SceneTools_FlyMeasureAndReportMissingRefs()
        {
            var fly = Inactive("FlyCam").AddComponent<ExtendedFlycam>();
            fly.gameObject.SetActive(true);
            // The vertical axis is at full and Shift is held for one second. The fly camera is
            // expected about 30 units forward along z, to one decimal.
            EngineLoop.SetAxis("Vertical", 1f);
            EngineLoop.HoldKey(KeyCode.LeftShift, true);
            EngineLoop.Run(1f);
            EngineLoop.HoldKey(KeyCode.LeftShift, false);
            EngineLoop.SetAxis("Vertical", 0f);
            Assert.Equal(30f, fly.transform.position.z, 1);
            // The cursor stays locked while flying, and pressing End unlocks it within one
            // 1/60-second step.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            EngineLoop.PressKey(KeyCode.End);
            EngineLoop.Step(1f / 60f);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            // The crate is renamed, so the objects named Cube found below are the ones
            // ShowMeshBounds creates.
            var crate = GameObject.CreatePrimitive(PrimitiveType.Cube);
            crate.name = "Crate";
            crate.transform.position = new Vector3(1f, 2f, 3f);
            crate.transform.localScale = new Vector3(2f, 1f, 4f);
            crate.AddComponent<ShowMeshBounds>();
            EngineLoop.Run(0.1f);
            // One Cube is a child with unit local scale, so it takes the crate's scale from its
            // parent. The other is a root object that copies the crate's position and scale.
            var red = crate.transform.Find("Cube");
            Assert.Equal(Vector3.one, red.localScale);
            var green = Object.FindObjectsOfType<MeshRenderer>().Select(r => r.transform).Single(t => t.name == "Cube" && t.parent == null);
            Assert.Equal(new Vector3(1f, 2f, 3f), green.position);
            Assert.Equal(new Vector3(2f, 1f, 4f), green.localScale);

            var checker = Inactive("Checker");
            // The checker targets the crate. A separate object gets an AlignCameraToTarget with
            // only cameraToAlign set.
            Set(checker.AddComponent<CheckForNullRefsInInspector>(), "_targetGameObject", crate);
            checker.SetActive(true);
            Set(Inactive("Broken").AddComponent<AlignCameraToTarget>(), "cameraToAlign", crate);
            // CheckForNullRefs reports false, and the log line gives the count zero-padded to
            // three digits, here 002.
            Assert.False(checker.GetComponent<CheckForNullRefsInInspector>().CheckForNullRefs());
            Assert.Contains("Log: Num missing references = 002", EngineLoop.Log);
            AssertRanClean();
        }

        [Fact]
        public void H11_TextTools_GroupSizeOnResizeSetTextAndHighlight()
        {
            var cam = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.transform.position = new Vector3(0f, 0f, -10f);
            var panel = Inactive("Choices");
            // Each choice is a 200x50 Text under the panel with best fit on, so its maximum size
            // decides how large the words can grow.
            Text Choice(string name, string words)
            {
                var t = new GameObject(name).AddComponent<Text>();
                t.transform.SetParent(panel.transform, false);
                ((RectTransform)t.transform).sizeDelta = new Vector2(200f, 50f);
                t.resizeTextForBestFit = true;
                t.text = words;
                return t;
            }
            Text open = Choice("Open", "Open"), examine = Choice("Examine", "Examine the old lantern");
            // GroupedTextSize treats both texts as one group.
            Set(panel.AddComponent<com.evralia.utils.GroupedTextSize>(), "groupedTextItems", new[] { open, examine });
            panel.SetActive(true);
            EngineLoop.Run(0.1f);
            // Both texts get the same cap of 17, even though "Open" alone is much shorter.
            Assert.Equal(17, open.resizeTextMaxSize);
            Assert.Equal(17, examine.resizeTextMaxSize);

            // After the long text is shortened and the camera is moved, the group cap is
            // recomputed, and "Open" rises to 40.
            examine.text = "Take it";
            cam.transform.position = new Vector3(0f, 0f, -12f);
            EngineLoop.Run(0.1f);
            Assert.Equal(40, open.resizeTextMaxSize);

            var label = new GameObject("Value").AddComponent<Text>().gameObject.AddComponent<SetText>();
            // SetFloat writes two decimals, so 3.14159 becomes "3.14". SetGameObjectName writes
            // the given object's name.
            label.SetFloat(3.14159f);
            Assert.Equal("3.14", label.GetComponent<Text>().text);
            label.SetGameObjectName(panel);
            Assert.Equal("Choices", label.GetComponent<Text>().text);

            var style = new GameObject("Menu").AddComponent<SwitchFontStyle>();
            // Selecting one item after another leaves the earlier one Italic and the latest one
            // BoldAndItalic.
            style.OnSelected(open.gameObject);
            style.OnSelected(examine.gameObject);
            Assert.Equal(FontStyle.Italic, open.fontStyle);
            Assert.Equal(FontStyle.BoldAndItalic, examine.fontStyle);
            AssertRanClean();
        }
    }
}
