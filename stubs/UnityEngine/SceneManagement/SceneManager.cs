// Stand-in for UnityEngine.SceneManagement's SceneManager (Unity engine): scenes without content. A loaded scene
// starts empty; new GameObjects go to the active scene; loads finish on the loop (sync: next frame, async: two frames).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What is known of one scene (kept after unloading so old Scene values answer isLoaded = false).</summary>
        internal sealed class SceneInfo
        {
            public int handle, buildIndex;
            public string name, path;
            public bool isLoaded;
        }

        sealed class PendingOp
        {
            public bool unload, sync;
            public string name;
            public int handle, framesLeft;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        /// <summary>Name of the scene open at start (the game does not reveal its first scene's name; Scene.name can rename it).</summary>
        internal const string FirstSceneName = "Untitled";

        static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        static readonly List<int> s_Loaded = new List<int>();
        static readonly List<PendingOp> s_Pending = new List<PendingOp>();
        /// <summary>Scene names in build order: a name never seen gets the next index.</summary>
        static readonly List<string> s_Build = new List<string>();
        static int s_NextHandle, s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

#pragma warning disable CA2255 // runs when the stand-ins load, so the first scene exists before any GameObject
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            SceneHooks.ActiveSceneHandle = () => s_Active;
            EngineLoop.FrameUpdate += OnFrame;
            EngineLoop.Resetting += ResetScenes;
            ResetScenes();
        }

        static void ResetScenes()
        {
            s_Scenes.Clear(); s_Loaded.Clear(); s_Pending.Clear(); s_Build.Clear();
            s_NextHandle = 0;
            s_Scenes[SceneHooks.DontDestroyOnLoadHandle] = new SceneInfo
                { handle = SceneHooks.DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", path = "", buildIndex = -1, isLoaded = true };
            SceneInfo first = NewScene(FirstSceneName, BuildIndexOf(FirstSceneName));
            first.path = "";
            s_Active = first.handle;
        }

        internal static SceneInfo Info(int handle) => handle != SceneHooks.NoSceneHandle && s_Scenes.TryGetValue(handle, out SceneInfo i) ? i : null;

        static SceneInfo NewScene(string name, int buildIndex)
        {
            // Unity reports a scene's real asset path, but this stub builds the path from the
            // name, so a scene named Level1 gets Assets/Scenes/Level1.unity.
            var info = new SceneInfo { handle = ++s_NextHandle, name = name, buildIndex = buildIndex, path = "Assets/Scenes/" + name + ".unity", isLoaded = true };
            s_Scenes[info.handle] = info;
            s_Loaded.Add(info.handle);
            return info;
        }

        /// <summary>Renames a scene that has no path (the starting scene or a created one), as Unity allows.</summary>
        internal static void Rename(int handle, string name)
        {
            SceneInfo info = Info(handle);
            if (info == null || info.path != "") throw new InvalidOperationException("Setting a name on a saved scene is not allowed (the filename is used as name).");
            if (info.buildIndex >= 0 && s_Build[info.buildIndex] == info.name) s_Build[info.buildIndex] = name;
            info.name = name;
        }

        static int BuildIndexOf(string name)
        {
            int i = s_Build.IndexOf(name);
            // Any name not seen before becomes a new build entry, so loading by name never fails
            // here; Unity logs an error and loads nothing when a scene is not in the build
            // settings.
            if (i < 0) { s_Build.Add(name); i = s_Build.Count - 1; }
            return i;
        }

        /// <summary>
        /// An index past the known build entries is filled with generated names, so with two
        /// entries, index 3 adds Scene2 and Scene3 and loads Scene3; Unity instead logs an error
        /// for an index outside the build settings.
        /// </summary>
        static string NameOfBuildIndex(int index)
        {
            if (index < 0) return null;
            while (s_Build.Count <= index) s_Build.Add("Scene" + s_Build.Count);
            return s_Build[index];
        }

        // ---- queries ----

        public static int sceneCount => s_Loaded.Count;
        /// <summary>
        /// Grows as new names and indices are seen, whereas in Unity this count is fixed by the
        /// build settings.
        /// </summary>
        public static int sceneCountInBuildSettings => s_Build.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (int h in s_Loaded)
            {
                SceneInfo i = s_Scenes[h];
                if (string.Equals(i.name, name, StringComparison.OrdinalIgnoreCase) || i.path == name) return new Scene(h);
            }
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (int h in s_Loaded) if (s_Scenes[h].buildIndex == buildIndex) return new Scene(h);
            return default;
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneInfo info = Info(scene.handle);
            if (info == null || !info.isLoaded || scene.handle == SceneHooks.DontDestroyOnLoadHandle)
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not valid or not loaded");
            SetActive(scene.handle);
            return true;
        }

        static void SetActive(int handle)
        {
            if (s_Active == handle) return;
            Scene old = new Scene(s_Active);
            s_Active = handle;
            activeSceneChanged?.Invoke(old, new Scene(handle));
        }

        /// <summary>A new empty scene, loaded at once (additively).</summary>
        public static Scene CreateScene(string sceneName)
        {
            if (GetSceneByName(sceneName).IsValid()) throw new ArgumentException("A scene named '" + sceneName + "' already exists.");
            SceneInfo info = NewScene(sceneName, -1);
            info.path = "";
            return new Scene(info.handle);
        }

        // ---- loading ----

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOfBuildIndex(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOfBuildIndex(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(false, sceneName, mode, true);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOfBuildIndex(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOfBuildIndex(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(false, sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneInfo info = Info(scene.handle);
            if (info == null || !info.isLoaded || scene.handle == SceneHooks.DontDestroyOnLoadHandle)
                throw new ArgumentException("Scene to unload is invalid");
            bool loadPending = s_Pending.Any(p => !p.unload);
            if (s_Loaded.Count <= 1 && !loadPending)
            {
                Debug.LogWarning("Unloading the last loaded scene " + info.path + "(build index: " + info.buildIndex + "), is not supported.");
                return null;
            }
            var op = new PendingOp { unload = true, handle = scene.handle, name = info.name, framesLeft = 1, op = new AsyncOperation() };
            s_Pending.Add(op);
            return op.op;
        }

        static AsyncOperation Queue(bool unload, string name, LoadSceneMode mode, bool sync)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new PendingOp { name = name, mode = mode, sync = sync, framesLeft = sync ? 0 : 1, op = new AsyncOperation() };
            s_Pending.Add(op);
            return op.op;
        }

        /// <summary>Runs the queued loads and unloads, in order, once each is due.</summary>
        static void OnFrame()
        {
            while (s_Pending.Count > 0)
            {
                PendingOp p = s_Pending[0];
                if (p.framesLeft > 0) { p.framesLeft--; p.op.progress = 0.5f; return; }
                if (!p.sync && !p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                s_Pending.RemoveAt(0);
                if (p.unload) Unload(p.handle, true); else Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in s_Loaded.ToArray()) Unload(h, false);
                // Objects left in scenes already unloaded go too; DontDestroyOnLoad ones stay.
                foreach (GameObject g in SceneHooks.AllGameObjects.ToArray())
                    if (g && g.sceneHandle != SceneHooks.DontDestroyOnLoadHandle && g.transform.parent is null) Object.DestroyImmediate(g);
            }
            // The loaded scene starts empty: unlike in Unity, none of the scene's saved objects
            // are created.
            SceneInfo info = NewScene(name, BuildIndexOf(name));
            if (mode == LoadSceneMode.Single || !s_Loaded.Contains(s_Active)) SetActive(info.handle);
            sceneLoaded?.Invoke(new Scene(info.handle), mode);
        }

        static void Unload(int handle, bool pickActive)
        {
            SceneInfo info = Info(handle);
            if (info == null || !info.isLoaded) return;
            foreach (GameObject g in SceneHooks.RootsOf(handle)) if (g) Object.DestroyImmediate(g);
            info.isLoaded = false;
            s_Loaded.Remove(handle);
            if (pickActive && s_Active == handle && s_Loaded.Count > 0) SetActive(s_Loaded[0]);
            sceneUnloaded?.Invoke(new Scene(handle));
        }
    }
}
