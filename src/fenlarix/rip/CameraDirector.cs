/*
 * Keeps a registry of the cameras under this object, keyed by each camera's hash code and by the
 * hash of its name, and chooses which one is main, default and current. Switch and focus requests
 * only record a PendingCameraChange. LateUpdate applies that once per frame: it activates the new
 * camera, updates the follow camera, blur, fog volumes and boom mic, then eases each camera's
 * focus object toward FocusTarget. Setup runs through the StageCoordinator scene-setup callbacks:
 * OnAwake collects the child cameras and OnStart forces the pending change to be applied. A hash
 * of -1 means no camera is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing.Utilities;
using System.Collections.Generic;

using UnityStandardAssets.ImageEffects;
using fenlarix.rip.ui;

namespace fenlarix.rip
{
    [DisallowMultipleComponent]
    public sealed class CameraDirector : MonoBehaviour, ISceneSetup
    {
        /// <summary>
        /// Lookups filled lazily; a null or destroyed entry causes a fresh search on the next
        /// access.
        /// </summary>
        private struct Cache
        {
            public List<SetupEnvironmentMaterial> setupMaterials;
            public FollowCamera followCam;
            public EntitySO boomMic;
            public List<FogVolumeData> fogVolumeData;
        }
        /// <summary>
        /// Static backing field for director, so every caller shares one instance.
        /// </summary>
        private static CameraDirector activeDirector = null;

        private Cache cached;

        [SerializeField, HideInInspector] private Transform focusTarget;
        [SerializeField, HideInInspector] private CameraBlurData cameraBlurData = new CameraBlurData();
        [SerializeField, HideInInspector] private CameraBrightnessData cameraBrightnessData = new CameraBrightnessData();

        /// <summary>
        /// Only cameras where a DepthOfField was found get an entry, so a camera without one is
        /// searched again every LateUpdate.
        /// </summary>
        private Dictionary<Camera, DepthOfField> dofCache = new Dictionary<Camera, DepthOfField>();
        /// <summary>
        /// Filled by InitialiseCamera. AddBrightnessAndBlurEffects, LateUpdate and
        /// UpdateCameraBrightnessData skip any camera that has no entry here.
        /// </summary>
        private Dictionary<Camera, CameraSettings> settingsCache = new Dictionary<Camera, CameraSettings>();

        private int mainCameraHash = -1;
        private int currentCameraHash = -1;
        private int defaultCameraHash = -1;
        /// <summary>
        /// cameraHashLookup is the registry: a camera counts as registered only if its hash is a
        /// key here. cameraNameLookup serves GetCamera(string).
        /// </summary>
        private Dictionary<int, Camera> cameraHashLookup = new Dictionary<int, Camera>();
        private Dictionary<int, Camera> cameraNameLookup = new Dictionary<int, Camera>();
        /// <summary>
        /// Per-camera focus state. RequiresInitialisation compares its count against
        /// cameraHashLookup's.
        /// </summary>
        private Dictionary<Camera, CameraMeta> cameraMeta = new Dictionary<Camera, CameraMeta>();

        /// <summary>
        /// Stays true until the first OnSceneSetupComplete.
        /// </summary>
        private bool firstLoad = true;
        public static CameraDirector director
        {
            get
            {
                // Unity's overloaded null check makes a destroyed director trigger a new scene
                // search.
                if(!activeDirector)
                {
                    activeDirector = FindObjectOfType<CameraDirector>();
                }
                return activeDirector;
            }
        }
        public Camera activeCamera { get { return GetCamera(currentCameraHash); } }
        public Camera defaultCamera
        {
            get { return GetCamera(defaultCameraHash); }
            set
            {
                if (!value) { return; } // NRE Prevention

                int newDefaultCameraHash = value.GetHashCode();
                // Only an already registered camera can become the default; any other camera is
                // ignored without error.
                if (GetCamera(newDefaultCameraHash))
                {
                    defaultCameraHash = newDefaultCameraHash;
                }
            }
        }
        public Transform FocusTarget
        {
            get { return focusTarget; }
        }
        public GameObject FocusObject
        {
            get { return focusTarget ? focusTarget.gameObject : null; }
        }
        public FollowCamera followCam
        {
            get
            {
                // The search includes inactive children, since registered cameras other than the
                // current one are kept inactive.
                if (!cached.followCam)
                {
                    cached.followCam = GetComponentInChildren<FollowCamera>(true);
                }
                return cached.followCam;
            }
        }
        public CameraBlurData CameraBlurData { set { cameraBlurData = value; } }
        public CameraBrightnessData CameraBrightnessData { set { cameraBrightnessData = value; } }

        /// <summary>
        /// Holds at most one request. Each SetActiveCamera or SetFocusObject call overwrites the
        /// previous target before LateUpdate consumes it.
        /// </summary>
        private struct PendingCameraChange
        {
            public int hash;        // Hash of the camera we want to switch to
            public GameObject focusObject; // Object that the camera should focus on
            public bool cameraPending;      // Whether we're waiting for the method call that makes the switch OR if the camera is currently awaiting focus
            public bool focusObjectPending; // Whether we're waiting to transition between focus objects
        }
        private PendingCameraChange pendingCameraChange;

        public List<SetupEnvironmentMaterial> setupMaterials
        {
            get
            {
                // Scanned once from the whole scene. OnInitialise on the first load drops this
                // list so the next access rescans.
                if (null == cached.setupMaterials)
                {
                    SetupEnvironmentMaterial[] materialArray = FindObjectsOfType<SetupEnvironmentMaterial>();
                    cached.setupMaterials = new List<SetupEnvironmentMaterial>(materialArray);
                }
                return cached.setupMaterials;
            }
        }

        public GameObject boomMic
        {
            get
            {
                if(!cached.boomMic)
                {
                    // The asset is loaded from Resources. If it has no live Root, it is added
                    // through EntitySingletons and that result is returned.
                    cached.boomMic = Resources.Load<EntitySO>("ESO_BoomMic");
                }
                var boomMic_ = cached.boomMic?.Root;
                if(!boomMic_)
                {
                    boomMic_ = Singleton<EntitySingletons>.Instance?.Add(cached.boomMic);
                }
                return boomMic_;
            }
        }

        public List<FogVolumeData> fogVolumeData
        {
            get
            {
                // Scanned once like setupMaterials; this class never clears the list afterwards.
                if(null == cached.fogVolumeData)
                {
                    FogVolumeData[] fogVolumeArray = FindObjectsOfType<FogVolumeData>();
                    cached.fogVolumeData = new List<FogVolumeData>(fogVolumeArray);
                }
                return cached.fogVolumeData;
            }
        }

        private bool applicationQuitting = false;
        SceneSetupPriority ISceneSetup.Priority { get { return SceneSetupPriority.Default; } }

        void ISceneSetup.Register()
        {
            Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
        }

        void ISceneSetup.Unregister()
        {
            if (Singleton<StageCoordinator>.Instance)
            {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
            }
        }

        void ISceneSetup.OnSceneBeacon() { }

        void ISceneSetup.OnAwake()
        {
            // Passing true also gathers inactive child cameras.
            AddCameraCollection(new List<Camera>(GetComponentsInChildren<Camera>(true)));
        }

        void ISceneSetup.OnInitialise()
        {
            if (firstLoad)
            {
                // Clearing only on the first load makes the first later access rescan the scene's
                // materials.
                if (null != cached.setupMaterials)
                {
                    cached.setupMaterials = null;
                }
            }
        }

        void ISceneSetup.OnStart()
        {
            // Makes the next LateUpdate apply pendingCameraChange.hash again, even if
            // AddCameraCollection already applied it during OnAwake.
            pendingCameraChange.cameraPending = true;
        }

        void ISceneSetup.OnSceneSetupComplete()
        {
            firstLoad = false;
        }

        void Awake()
        {
            // Registration happens only in play mode, and OnDestroy mirrors this check.
            if (Application.isPlaying)
            {
                var thisInterface = this as ISceneSetup;
                thisInterface.Register();
            }
        }

        void OnDestroy()
        {
            if (!applicationQuitting && Application.isPlaying)
            {
                var thisInterface = this as ISceneSetup;
                thisInterface.Unregister();
            }
        }

        void OnApplicationQuit()
        {
            // Ensures that we don't attempt to unregister during our OnDestroy as the StageCoordinator
            // will not exist. So by setting this bool, we will ensure that we don't wrongly try and
            // remove
            applicationQuitting = true;
        }

        void Update()
        {
            // Detect if the current camera's transform has changed
            if (activeCamera != null && activeCamera.transform.hasChanged)
            {
                // If there's no active switch to a camera or we've switched back to the camera because we're mid move
                if (!pendingCameraChange.cameraPending || pendingCameraChange.hash == currentCameraHash)
                {
                    // Re-requesting the current camera with its current focus makes LateUpdate
                    // rerun SetupNewCamera for the moved camera without switching.
                    SetActiveCamera(GetCamera(currentCameraHash), FocusObject);
                }

                // Unity never resets hasChanged itself, so clearing it makes one move trigger one
                // request rather than one every frame.
                activeCamera.transform.hasChanged = false;
            }
        }

        private void LateUpdate()
        {
            // The switch goes first because it calls RefocusTargetDeferred and clears
            // focusObjectPending. The focus-only branch below therefore runs for SetFocusObject
            // requests, or while the registry is empty.
            if (pendingCameraChange.cameraPending)
            {
                SetActiveCameraDeferred();
            }

            if (pendingCameraChange.focusObjectPending)
            {
                RefocusTargetDeferred(false);
            }

            Camera camera = GetCamera(currentCameraHash);

            CameraSettings settings;
            // Everything below, including the blur update, needs a current camera with cached
            // settings.
            if (!camera || !settingsCache.TryGetValue(camera, out settings))
                return;

            if ((null != focusTarget) && (null != camera))
            {
                // The indexer expects an entry for the camera; AddCamera and
                // CalculateAllCameraMeta create them.
                CameraMeta meta = cameraMeta[camera];
                if(meta != null)
                {
                    DepthOfField dof;
                    if (!dofCache.TryGetValue(camera, out dof))
                    {
                        dof = camera.gameObject.GetComponent<DepthOfField>();
                        if (dof)
                        {
                            dofCache.Add(camera, dof);
                        }
                    }

                    if (null != dof) // Do a null check as well, because Unity.
                    {
                        // One focus object per camera, parented to the director. It starts at the
                        // existing focal point, or at the target, so the first frame does not
                        // jump.
                        if (null == meta.focus)
                        {
                            meta.focus = new GameObject(camera.gameObject.name + "_focus");
                            meta.focus.transform.SetParent(transform);
                            meta.focus.transform.position = dof.focalTransform ? dof.focalTransform.position : focusTarget.position;
                        }
                        dof.focalTransform = meta.focus.transform;
                        // SmoothDamp eases toward the target over focusSmoothTime, and
                        // meta.focusVelocity carries the speed between frames.
                        dof.focalTransform.position = Vector3.SmoothDamp(dof.focalTransform.position, focusTarget.position, ref meta.focusVelocity, meta.focusSmoothTime);
                    }

                    FocusPuller pull = settings.FocusPuller;
                    if (null != pull) // Do a null check as well, because Unity.
                    {
                        // FocusPuller shares the same focus object and velocity as DepthOfField,
                        // so with both present the object is damped twice this frame.
                        if (null == meta.focus)
                        {
                            meta.focus = new GameObject(camera.gameObject.name + "_focus");
                            meta.focus.transform.SetParent(transform);
                            meta.focus.transform.position = pull.target ? pull.target.position : focusTarget.position;
                        }
                        pull.target = meta.focus.transform;
                        pull.target.position = Vector3.SmoothDamp(pull.target.position, focusTarget.position, ref meta.focusVelocity, meta.focusSmoothTime);
                    }
                    
                }


            }
            // Blur settings are reapplied to the current camera every frame.
            UpdateCameraBlurData(settings);
        }

        private bool RequiresInitialisation()
        {
            // True when some registered camera lacks meta, or when the default, main or current
            // hash doesn't resolve. At startup currentCameraHash is -1, so this returns true.
            return cameraMeta.Values.Count != cameraHashLookup.Values.Count ||
            null == GetCamera(defaultCameraHash) || null == GetCamera(mainCameraHash) || null == GetCamera(currentCameraHash);
        }

        public void AddCameraCollection(List<Camera> cameraCollection)
        {
            // Each camera is first initialised, deactivated and registered on its own; a full
            // reinitialisation follows only when needed.
            foreach(Camera camera in cameraCollection)
            {
                InitialiseCamera(camera);
            }
            if (RequiresInitialisation())
            {
                InitialiseAllCameras();

                CalculateAllCameraMeta();

                // Applies the request at once rather than waiting for LateUpdate. At startup
                // activeCamera is null because currentCameraHash is still -1.
                if (!activeCamera || !activeCamera.isActiveAndEnabled)
                {
                    SetActiveCameraDeferred();
                }
            }
        }

        public void AddCamera(Camera camera, bool forceInitialise = false)
        {
            // forceInitialise still can't get past InitialiseCamera's own early return for a
            // camera already in both cameraHashLookup and settingsCache.
            bool performInit = forceInitialise;
            if (!cameraHashLookup.ContainsKey(camera.GetHashCode()))
            {
                cameraHashLookup.Add(camera.GetHashCode(), camera);
                performInit = true;
            }

            if (!cameraMeta.ContainsKey(camera))
            {
                // Meta is seeded from the camera's FOV and aspect at registration time.
                cameraMeta.Add(camera, new CameraMeta(camera.fieldOfView, camera.aspect));
                performInit = true;
            }

            if (performInit)
            {
                InitialiseCamera(camera);
            }
        }

        private void AddCameraHash(Camera camera)
        {
            // The first camera registered for a name hash keeps it; later cameras with the same
            // name are reachable only by their own hash.
            int cameraNameHash = camera.name.GetHashCode();
            if (!cameraNameLookup.ContainsKey(cameraNameHash))
            {
                cameraNameLookup[camera.name.GetHashCode()] = camera;
            }

            int nameHash = camera.GetHashCode();
            if (!cameraHashLookup.ContainsKey(nameHash))
            {
                cameraHashLookup[nameHash] = camera;
            }
        }

        public void RemoveCameraCollection(List<Camera> cameraCollection)
        {
            List<int> cameraHashes = new List<int>(cameraCollection.Count);

            // Preemptively clear any reference this director has to this camera
            foreach (Camera camera in cameraCollection)
            {
                int cameraHash = camera.GetHashCode();
                // Removing the current camera clears currentCameraHash and calls
                // ToggleObjects(true) on its cached settings.
                if (cameraHash == currentCameraHash)
                {
                    currentCameraHash = -1;
                    CameraSettings CameraSettings;
                    settingsCache.TryGetValue(camera, out CameraSettings);
                    if (CameraSettings)
                    {
                        CameraSettings.ToggleObjects(true);
                    }
                }

                if (cameraHash == defaultCameraHash)
                {
                    defaultCameraHash = -1;
                }

                if (cameraHash == mainCameraHash)
                {
                    mainCameraHash = -1;
                }

                // Only the two lookups drop the camera. cameraMeta keeps its entry, so the counts
                // differ and a later AddCameraCollection runs a full reinitialisation.
                cameraHashLookup.Remove(cameraHash);
                cameraNameLookup.Remove(camera.name.GetHashCode());
            }

            // Cleared so the followCam getter searches again.
            cached.followCam = null;

            // Chooses main and default again from the remaining cameras and requests the default.
            InitialiseAllCameras();
        }

        public Camera GetCamera(string cameraName)
        {
            if (null == cameraName) { return null; }

            // Uses the same string hash as AddCameraHash.
            var cameraHash = cameraName.GetHashCode();
            Camera camera;
            cameraNameLookup.TryGetValue(cameraHash, out camera);
            return camera;
        }

        public Camera GetCamera(int cameraHash)
        {
            Camera camera;
            // An unknown hash, including -1, gives null.
            cameraHashLookup.TryGetValue(cameraHash, out camera);
            return camera;
        }

        public void SetActiveCameraMain()
        {
            // The null focus clears FocusTarget once the request is applied.
            SetActiveCamera(GetCamera(mainCameraHash), null);
        }

        public void SetActiveCameraDefault()
        {
            SetActiveCamera(GetCamera(defaultCameraHash), null);
        }

        public void SetActiveCamera(Camera camera, GameObject focusObject = null)
        {
            if (camera == null)
            {
                return;
            }

            int hash = camera.GetHashCode();
            if (!cameraHashLookup.ContainsKey(hash))
            {
                return;
            }

            // Only recorded here; LateUpdate applies it. Unregistered cameras are ignored.
            pendingCameraChange.hash = hash;
            pendingCameraChange.focusObject = focusObject;
            pendingCameraChange.cameraPending = true;
            pendingCameraChange.focusObjectPending = true;
        }

        public void SetFocusObject(GameObject focusObject)
        {
            pendingCameraChange.focusObject = focusObject;
            pendingCameraChange.focusObjectPending = true;
        }

        // Performs the show/hide of the camera with hash hashOfCamera.
        //
        // This method is deferred so that we are always re-initialising the camera
        // just once during LateUpdate.
        private void SetActiveCameraDeferred()
        {
            // With nothing registered, the flag stays set and the switch is retried next
            // LateUpdate.
            if (cameraHashLookup.Values.Count < 1)
            {
                return;
            }

            if (!pendingCameraChange.cameraPending)
            {
                return;
            }

            pendingCameraChange.cameraPending = false;
            int hashOfCamera = pendingCameraChange.hash;
            UnityEngine.GameObject focusObject = pendingCameraChange.focusObject;

            Camera newCamera = GetCamera(hashOfCamera);
            Camera currentCamera = GetCamera(currentCameraHash);
            Camera mainCamera = GetCamera(mainCameraHash);

            // Runs even when the new camera equals the current one, as with re-requests from
            // Update.
            CameraUtilities.SetupNewCamera(mainCamera, newCamera, currentCamera, setupMaterials);

            // GameObjects are swapped only on a real change. On the first switch currentCamera is
            // null.
            if (null != newCamera && newCamera != currentCamera)
            {
                currentCamera?.gameObject.SetActive(false);
                newCamera.gameObject.SetActive(true);
                currentCameraHash = hashOfCamera;
            }

            // The follow camera is reinitialised only when the camera changed; FocusTarget is
            // updated either way.
            RefocusTargetDeferred(newCamera != currentCamera);

            CameraSettings settings;
            if (newCamera && settingsCache.TryGetValue(newCamera, out settings))
            {
                UpdateCameraBlurData(settings);
            }

            UpdateFogVolumeData(newCamera);

            // The boom mic is moved to the new camera's position on every applied switch.
            var boomMicObj = boomMic;
            if (boomMicObj && newCamera)
            {
                boomMicObj.transform.position = newCamera.transform.position;
            }
        }

        public void RefocusTargetDeferred(bool initFollowCam)
        {
            pendingCameraChange.focusObjectPending = false;

            // A null focus object sets focusTarget to null, and LateUpdate then stops easing
            // focus.
            focusTarget = pendingCameraChange.focusObject != null ? pendingCameraChange.focusObject.transform : null;
            if (initFollowCam && followCam)
            {
                followCam.InitialiseFocusOnTransform(focusTarget);
            }
        }

        private void CalculateAllCameraMeta()
        {
            foreach (Camera cam in cameraHashLookup.Values)
            {
                // Fills in meta for cameras registered without one; existing entries are kept.
                if (!cameraMeta.ContainsKey(cam))
                {
                    cameraMeta.Add(cam, new CameraMeta(cam.fieldOfView, cam.aspect));
                }
            }
        }

        public void SetBackdropToDefault()
        {
            if (followCam)
            {
                CameraUtilities.SetBackgroundTextures(followCam.BackgroundImage, followCam.BackgroundShadowImage, setupMaterials);
            }
        }

        private void InitialiseAllCameras()
        {
            if (cameraHashLookup.Count < 1)
            {
                return;
            }

            Camera active = null;

            foreach (Camera camera in cameraHashLookup.Values)
            {
                // active ends as the last enumerated camera whose GameObject is still active when
                // reached, or the first camera if none are. InitialiseCamera deactivates each
                // camera right after this check.
                if (!active || camera.gameObject.activeSelf)
                {
                    active = camera;
                }

                InitialiseCamera(camera);

                // If several cameras carry the MainCamera tag, the last one enumerated wins.
                if (camera.gameObject.CompareTag("MainCamera"))
                {
                    mainCameraHash = camera.GetHashCode();
                }
            }

            // Get the first camera to set as main camera if one isn't
            // already assigned through the 'MainCamera' tag.
            if (active && !cameraHashLookup.ContainsKey(mainCameraHash))
            {
                mainCameraHash = active.GetHashCode();
            }

            // The default survives if it is still registered; otherwise it falls back to main.
            if (!cameraHashLookup.ContainsKey(defaultCameraHash))
            {
                defaultCameraHash = mainCameraHash;
            }

            // Requests the default through the pending change and activates it now, since
            // InitialiseCamera deactivated every camera.
            SetActiveCameraDefault();
            var defCam = GetCamera(defaultCameraHash);
            if (null != defCam)
                defCam.gameObject.SetActive(true);

            if (!followCam)
            {
                // With no FollowCamera under the director, the main camera's component is used.
                cached.followCam = GetCamera(mainCameraHash)?.GetComponent<FollowCamera>();
            }
        }

        private void InitialiseCamera(Camera cam)
        {
            if (!cam)
            {
                return;
            }

            Camera curCam;
            cameraHashLookup.TryGetValue(cam.GetHashCode(), out curCam);

            // Don't Initialise the camera the handler is already watching over. AddCamera lists a
            // camera before initialising it, so only one with cached settings counts as watched.
            if (!cam || cam == curCam && settingsCache.ContainsKey(cam))
            {
                return;
            }

            // Fix FOV to always be correct vertically, no matter what platform
            // (mobile, tablet, non standard aspects)
            ResetCameraFOV(cam);

            CameraSettings cameraSettings;

            // Find the CameraSettings component
            if (!settingsCache.TryGetValue(cam, out cameraSettings))
            {
                // Searches children, including inactive ones, and adds the component to the camera
                // itself if none is found.
                cameraSettings = cam.GetComponentInChildren<CameraSettings>(true);
                if (!cameraSettings)
                {
                    cameraSettings = cam.gameObject.AddComponent<CameraSettings>();
                }
                if (cameraSettings)
                {
                    settingsCache.Add(cam, cameraSettings);
                }
            }

            if (cameraSettings)
            {
                // Init runs on every initialisation pass, not only when the component is first
                // cached.
                cameraSettings.Init();
            }

            AddBrightnessAndBlurEffects(cam);

            // Set the default state of the camera
            cam.gameObject.SetActive(false);

            // Follow up on the camera hash lookup
            AddCameraHash(cam);
        }

        private void ResetCameraFOV(Camera cam)
        {
            // Treats the stored FOV as vertical at 16:9, converts it to horizontal, then back to
            // vertical for the real aspect. For example, 60° at 4:3 gives tan 30° × 16/9 ≈ 1.026,
            // so fovH ≈ 91.5°; then tan 45.7° ÷ 1.333 ≈ 0.770, and atan ≈ 37.6°, giving about
            // 75.2°. At 16:9 the value is unchanged.
            float fovH = 2.0f * Mathf.Atan(Mathf.Tan(cam.fieldOfView * Mathf.PI / 360.0f) * 16.0f / 9.0f);
            cam.fieldOfView = 360.0f / Mathf.PI * Mathf.Atan(Mathf.Tan(fovH / 2.0f) / cam.aspect);
        }

        private void AddBrightnessAndBlurEffects(Camera cam)
        {
            var hud = Singleton<HUD>.Instance;
            CameraSettings cameraSettings;
            // Needs a settingsCache entry, so InitialiseCamera calls this only after caching the
            // settings.
            if (!cam || !settingsCache.TryGetValue(cam, out cameraSettings))
                return;

            var blur = cameraSettings.BlurOptimized;
            // Blur starts neutral. Both shaders are null when no HUD instance exists.
            blur.blurIterations = 0;
            blur.downsample = 0;
            blur.blurSize = 0.0f;
            blur.blurShader = hud?.BlurShader;

            var brightness = cameraSettings.BrightnessComponent;
            brightness.brightnessShader = hud?.BrightnessShader;
        }

        private void UpdateCameraBlurData(CameraSettings settings)
        {
            if (!settings)
            {
                return;
            }
            BlurOptimized blurOptimized = settings.BlurOptimized;

            cameraBlurData.UpdateBlurSettings(blurOptimized);
            if (blurOptimized)
            {
                // The blur component runs only while BlurSize is nonzero.
                blurOptimized.enabled = 0 != cameraBlurData.BlurSize;
            }
        }

        private void UpdateFogVolumeData(Camera camera)
        {
            foreach(FogVolumeData fogVolume in fogVolumeData)
            {
                // Every fog volume is pointed at the newly applied camera.
                fogVolume.GameCamera = camera;
            }
        }

        public void UpdateCameraBrightnessData()
        {
            CameraSettings cameraSettings;
            foreach (Camera camera in cameraHashLookup.Values)
            {
                // Brightness settings go to every registered camera that has cached settings;
                // others are skipped.
                if (!camera || !settingsCache.TryGetValue(camera, out cameraSettings))
                    continue;

                var brightness = cameraSettings.BrightnessComponent;
                cameraBrightnessData.UpdateBrightnessSettings(brightness);
            }
        }
    }
}
