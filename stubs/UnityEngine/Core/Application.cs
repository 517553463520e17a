// Stand-in for UnityEngine.Application, Screen, Cursor and SystemInfo (Unity engine): a headless player's answers.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32
    }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 42 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        static string Under(string folder)
        {
            // All the data folders sit under the working directory and are created the first time
            // they are read. In Unity they depend on the platform and the install location.
            string p = Path.Combine(Directory.GetCurrentDirectory(), folder);
            Directory.CreateDirectory(p);
            return p;
        }
        public static string dataPath => Under("Data");
        public static string persistentDataPath => Under("PersistentData");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Under("Temp");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isBatchMode => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This is always WindowsPlayer, whatever system the process runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string identifier => "com.company.game";
        public static string unityVersion => "2019.4.0f1";
        public static bool genuine => true;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        /// <summary>Sends OnApplicationQuit, raises <see cref="quitting"/> and sets <see cref="EngineLoop.QuitRequested"/>.</summary>
        public static void Quit() => Quit(0);
        /// <summary>
        /// Unlike Unity, this does not end the process and ignores exitCode. It only marks the
        /// quit, sends OnApplicationQuit and raises quitting, and a second call does nothing.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit");
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
        public static void OpenURL(string url) { }
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;

        static bool s_InLogHandler;
        internal static void RaiseLog(string text, string stackTrace, LogType type)
        {
            // A log made inside a handler is dropped and handler exceptions are swallowed. The
            // threaded event fires on the calling thread, right after the main one.
            if (s_InLogHandler) return;
            s_InLogHandler = true;
            try
            {
                logMessageReceived?.Invoke(text, stackTrace, type);
                logMessageReceivedThreaded?.Invoke(text, stackTrace, type);
            }
            catch (Exception) { }
            finally { s_InLogHandler = false; }
        }

        internal static void ResetState()
        {
            targetFrameRate = -1;
            runInBackground = false;
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; focusChanged = null;
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0f, 0f, width, height);

        /// <summary>
        /// The new size applies at once, whereas Unity applies a resolution change at the end of
        /// the current frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }

        internal static void ResetState() { width = 1920; height = 1080; fullScreen = true; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
        internal static void ResetState() { visible = true; lockState = CursorLockMode.None; }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
        public static bool supportsRenderTextures => true;
        public static bool supportsComputeShaders => true;
        public static bool supportsShadows => true;
        public static bool supportsMotionVectors => true;
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static string deviceName => "HeadlessPlayer";
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 16384;
        public static int graphicsMemorySize => 4096;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsShaderLevel => 50;
        public static int processorCount => Environment.ProcessorCount;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}
