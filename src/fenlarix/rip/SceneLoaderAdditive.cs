/*
 * A persistent singleton that loads and unloads scenes additively and tracks each scene's state by
 * name. Awake records the already open scenes as loaded, reports its own scene to StageCoordinator
 * and starts loading "Base"; Start then asks SaveDataManager for a level to load. RequestSceneLoad
 * checks the request, marks the scene Pending and starts Load, which runs an optional fade,
 * LoadSceneAdditive and an optional SetActiveScene in that order. LoadSceneAdditive and
 * UnloadScene coordinate through rubberChickenHeld, an int lock taken with
 * Interlocked.CompareExchange and waited on one frame at a time, so additive loads run one after
 * another.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;


namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // SceneNameList
    // ------------------------------------------------------------------------
    public sealed class SceneNameList
    {
        public string sceneName;
    }

    // --------------------------------------------------------------------
    // SceneLoaderAdditive //
    // ------------------- //
    // Handles the management of loading and unloading scenes /
    // levels.
    // --------------------------------------------------------------------
    public sealed class SceneLoaderAdditive : Singleton<SceneLoaderAdditive> {
        /// <summary>
        /// As a struct, each request's copy is passed by value into Load, so later requests cannot
        /// change a transition already in progress.
        /// </summary>
        private struct LevelTransitionData {
            public string     levelName;
            public string     spawnPointToActivate;
            public bool       levelIsExclusive;
            public FadeOut.FadeType fadeStyle;
            public bool       setActiveScene;
            public bool       levelTransitionInProgress;

            public void Reset() {
                levelName = string.Empty;
                spawnPointToActivate = string.Empty;
                levelIsExclusive = false;
                fadeStyle = FadeOut.FadeType.None;
                setActiveScene = false;
                levelTransitionInProgress = false;
            }

            /// <summary>
            /// Overwrites this instance and returns a copy of it. levelTransitionInProgress is left
            /// untouched, and the spawn point comes from the argument rather than from
            /// SceneLoadData.
            /// </summary>
            public LevelTransitionData Copy(SceneLoadData data, string spawnName) {
                this.levelName = data.sceneToLoad;
                this.spawnPointToActivate = spawnName;
                this.levelIsExclusive = data.levelIsExclusive;
                this.fadeStyle = data.fadeStyle;
                this.setActiveScene = data.setActiveScene;
                return this;
            }
        }

        private Scene baseScene;

        /// <summary>
        /// 0 means free and 1 means held. CompareExchange(ref x, 1, 0) takes the lock only when the
        /// value was 0, and Exchange(ref x, 0) releases it.
        /// </summary>
        private int rubberChickenHeld;

        /// <summary>
        /// Keyed by scene name. Entries are overwritten but never removed, except by the Clear in
        /// LoadScene, so eSLS_Removed entries stay.
        /// </summary>
        private Dictionary<string, SceneLoadStatus> loadedScenesStatus = new Dictionary<string, SceneLoadStatus>();

        /// <summary>
        /// True when no tracked scene is Pending, Loading, ToRemove or Removing, and true for an
        /// empty dictionary. For example, {Base: Loaded, Town: Loading} gives false.
        /// </summary>
        public bool HasFinishedProcessing {
            get {
                var res = true;
                foreach (var s in loadedScenesStatus.Values) {
                    bool busy = 
                        (s == SceneLoadStatus.eSLS_Pending || 
                         s == SceneLoadStatus.eSLS_Loading || 
                         s == SceneLoadStatus.eSLS_ToRemove || 
                         SceneLoadStatus.eSLS_Removing == s);
                    res &= !busy;
                }
                return res;
            }
        }


        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Singleton<SceneLoaderAdditive>.Persist = true;
        }

        // Use this for initialization
        void Awake()
        {
            // Every scene open at this point, including the one holding this object, is marked
            // Loaded. An exclusive load will therefore treat them as candidates for unloading.
            for (int i = 0; i < SceneManager.sceneCount; i++) {
                var s = SceneManager
                    .GetSceneAt(i);
                loadedScenesStatus[s.name] = SceneLoadStatus.eSLS_Loaded;
            }

            Singleton<StageCoordinator>
                .Instance.LoadingScene(this.gameObject.scene.name, true);

            LoadBaseScene();
        }

        void Start()
        {
            LoadSaveDataScene();
        }

        void LoadBaseScene()
        {
            // The check reads the baseScene field rather than asking SceneManager, so it does not
            // see a Base scene opened some other way.
            if (!baseScene.isLoaded) {
                SceneManager.LoadSceneAsync("Base", LoadSceneMode.Additive);
            }
        }

        IEnumerator LoadSceneAdditive(string sceneName, bool exclusive)
        {
            // CompareExchange returns the previous value, so a result of 0 means this coroutine
            // now holds the lock. Otherwise it yields a frame and tries again.
            while (Interlocked.CompareExchange(ref this.rubberChickenHeld, 1, 0) != 0) {
                yield return null;
            }

            // A scene already Loading or Loaded counts as a duplicate, and the lock is released
            // before leaving. Pending, as set by RequestSceneLoad, is not a duplicate and goes
            // ahead.
            if (loadedScenesStatus.ContainsKey(sceneName))
            {
                if(loadedScenesStatus[sceneName] == SceneLoadStatus.eSLS_Loading ||
                   loadedScenesStatus[sceneName] == SceneLoadStatus.eSLS_Loaded)
                {
                    Interlocked.Exchange(ref this.rubberChickenHeld, 0);
                    yield break;
                }
            }

            // Marked Loading before the exclusive sweep so that the sweep never unloads the scene
            // being loaded.
            loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Loading;

            Singleton<StageCoordinator>
                .Instance.LoadingScene(sceneName, exclusive);

            string msg;
            if (exclusive) {
                // Destroy All Other Scenes
                msg = string.Format("Unloading Old Scenes..");
                Debug.Log(msg);

                var levelsToRemove = new List<string>();
                // Every tracked scene except those Loading or already Removed is queued. For
                // example, {Base: Loaded, Menu: Loaded, Town: Loading} queues Base and Menu.
                foreach (var s in loadedScenesStatus) {
                    if (s.Value != SceneLoadStatus.eSLS_Loading &&
                        s.Value != SceneLoadStatus.eSLS_Removed) {
                        levelsToRemove.Add(s.Key);
                    }
                }

                do {
                    if (levelsToRemove.Count > 0) {
                        // ignoreChicken is true because this coroutine already holds the lock, so
                        // UnloadScene does not try to take it again. The scenes are unloaded one
                        // at a time, in dictionary order.
                        yield return UnloadScene(levelsToRemove[0], ignoreChicken: true);
                        levelsToRemove.RemoveAt(0);
                    }
                } while (levelsToRemove.Count > 0);
            }

            msg = string.Format("Loading New scene..");
            Debug.Log(msg);

            // When progress is null, the error is logged and the code carries on to mark the scene
            // Loaded and release the lock.
            var progress = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive );
            if(null == progress) {
                string err = sceneName+" failed LoadAsync and has returned with an invalid progress struct";
                Debug.LogError(err);
            } else {
                while (!progress.isDone)
                {
                    yield return null;
                }
            }

            yield return null;

            // Finished loading this scene
            loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Loaded;

            msg = string.Format("Scene {0} has been loaded", sceneName);
            Debug.Log(msg);

            // Each path that leaves after taking the lock releases it, either here or at the
            // duplicate check.
            Interlocked.Exchange(ref this.rubberChickenHeld, 0);
        }

        /// <summary>
        /// A non-additive load that replaces every open scene, so the status table is reset to just
        /// this scene. It does not take the lock.
        /// </summary>
        IEnumerator LoadScene(string sceneName)
        {
            loadedScenesStatus.Clear();
            loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Loading;

            AsyncOperation progress = SceneManager.LoadSceneAsync(sceneName);
            while (!progress.isDone)
            {
                yield return null;
            }
            yield return null;

            loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Loaded;
            yield return null;
        }

        IEnumerator UnloadScene(string sceneName, bool ignoreChicken)
        {
            string msg = string.Format("Unloading Scene {0} ...", sceneName);
            Debug.Log(msg);

            bool tookChicken = false;
            // The wait loop ends as soon as the lock is taken or at least two scenes are Loaded.
            // In the second case it proceeds with tookChicken false. For example, if a load holds
            // the lock while Base and Town are both Loaded, the unload goes ahead at once without
            // the lock.
            if (!ignoreChicken) {
                // Dependent on cleaning up other loading scenes before this call
                while (!(tookChicken = Interlocked.CompareExchange(ref this.rubberChickenHeld, 1, 0) == 0) && loadedScenesStatus.Where(s => s.Value == SceneLoadStatus.eSLS_Loaded).Count() < 2) {
                    yield return null;
                }
            }

            Scene loadedScene = SceneManager.GetSceneByName(sceneName);
            // A name that is not loaded, or not known to SceneManager, leaves its status unchanged
            // and only logs.
            if (loadedScene.isLoaded) {
                loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Removing;

                msg = string.Format("Unloading Scene {0} begun...", sceneName);
                Debug.Log(msg);

                SceneManager.UnloadSceneAsync(sceneName);
                // Removed is set as soon as the unload starts. The async operation is not awaited,
                // so eSLS_Removing is never seen across a frame.
                loadedScenesStatus[sceneName] = SceneLoadStatus.eSLS_Removed;
            }

            msg = string.Format("Unloading of Scene {0} complete", sceneName);
            Debug.Log(msg);

            // The lock is released only when this call took it.
            if (tookChicken) {
                Interlocked.Exchange(ref this.rubberChickenHeld, 0);
            }
        }

        /// <summary>
        /// Order matters: the fade finishes before the load starts, and the scene can only be made
        /// active once it has loaded.
        /// </summary>
        IEnumerator Load(LevelTransitionData data)
        {
            if(FadeOut.FadeType.None != data.fadeStyle) {
                yield return RunTransitionFadeOut(data.fadeStyle);
            }
            yield return LoadSceneAdditive(data.levelName, data.levelIsExclusive);
            if (data.setActiveScene) {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(data.levelName));
            }
        }

        /// <summary>
        /// Names that were never tracked report eSLS_NotFound.
        /// </summary>
        public SceneLoadStatus GetStatus(string sceneName) {
            if (loadedScenesStatus.ContainsKey(sceneName)) {
                return loadedScenesStatus[sceneName];
            }

            return SceneLoadStatus.eSLS_NotFound;
        }

        /// <summary>
        /// Goes through the lock wait, unless two or more scenes are already Loaded.
        /// </summary>
        public IEnumerator Unload(string sceneName) {
            yield return UnloadScene(sceneName, ignoreChicken: false);
        }

        public void LoadSaveDataScene()
        {
            string sceneName = null;
            // Only when SaveDataManager reports a level: it is loaded exclusively with a fade to
            // black and no spawn point.
            if(Singleton<savedata.SaveDataManager>.Instance.GetLevelToLoad(out sceneName))
            {
                RequestSceneLoad(sceneName, string.Empty, true, FadeOut.FadeType.OutToBlack);
            }
        }

        public void RequestSceneLoad(
            string inScene, string inSpawn, bool exclusive, FadeOut.FadeType usingFadeStyle) {
            // setActiveScene follows exclusive, so an exclusive load also becomes the active
            // scene.
            this.RequestSceneLoad(new SceneLoadData() {
                sceneToLoad = inScene,
                levelIsExclusive = exclusive,
                setActiveScene = exclusive,
                fadeStyle = usingFadeStyle
            }, inSpawn);
        }

        public void RequestSceneLoad(SceneLoadData sceneLoadData, string inSpawn) {
            // A null or empty name is ignored without logging.
            if(string.IsNullOrEmpty(sceneLoadData.sceneToLoad)) { 
                return;
            }
            if(SceneManager.GetSceneByName(sceneLoadData.sceneToLoad).isLoaded) {
                Debug.LogErrorFormat("Scene already loaded: {0}", sceneLoadData.sceneToLoad);
                return;
            }
            SceneLoadStatus sceneStatus;
            // Taken together, the three tests only pass for a status of eSLS_NotFound. A tracked
            // scene that is Pending, Loading or Loaded but not yet open in SceneManager continues
            // past this check.
            if(loadedScenesStatus.TryGetValue(sceneLoadData.sceneToLoad, out sceneStatus)) {
                if(sceneStatus != SceneLoadStatus.eSLS_Removed &&
                   sceneStatus != SceneLoadStatus.eSLS_Removing && 
                   sceneStatus == SceneLoadStatus.eSLS_NotFound) {
                    Debug.LogErrorFormat("Scene already loaded: {0}", sceneLoadData.sceneToLoad);
                    return;
                }
            }
            Debug.LogFormat("LEVEL LOADING: '{0}', (SpawnPoint: '{1}')",
                sceneLoadData.sceneToLoad, inSpawn);

            LevelTransitionData data = new LevelTransitionData().Copy(sceneLoadData, inSpawn);

            // Set when the request is made, so a later request overwrites the spawn point even if
            // this load has not started.
            Singleton<SpawnOnSceneLoadActivator>.Instance.SpawnPointName = data.spawnPointToActivate;

            // Pending makes HasFinishedProcessing false straight away, before Load waits for the
            // lock.
            loadedScenesStatus[sceneLoadData.sceneToLoad] = SceneLoadStatus.eSLS_Pending;
            Singleton<StageCoordinator>
                .Instance.LoadingScene(sceneLoadData.sceneToLoad, sceneLoadData.levelIsExclusive);

            StartCoroutine(Load(data));
        }

        IEnumerator RunTransitionFadeOut(FadeOut.FadeType style)
        {
            Singleton<FadeOut>.Instance.TriggerLoadingFade(style);

            // Polls once per frame until FadeOut reports the fade is done.
            while(Singleton<FadeOut>.Instance.IsFading()) {
                yield return null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match. For example, "Base" returns false and "Town" returns
        /// true.
        /// </summary>
        public static bool IsGameScene(string sceneName) {
            string[] systemScenes =
            {
                "Base",
                "FrontEndScene"
            };

            return !systemScenes.Contains(sceneName);
        }
    }
}
