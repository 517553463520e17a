// Stand-in for UnityEngine.Time (Unity engine): simulated clock advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        static double s_Time, s_Unscaled, s_Realtime;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static double unscaledTimeAsDouble => s_Unscaled;
        /// <summary>
        /// Both of these just repeat time here. In Unity, timeSinceLevelLoad starts again at each
        /// scene load, and fixedTime moves in fixedDeltaTime steps.
        /// </summary>
        public static float timeSinceLevelLoad => (float)s_Time;
        public static float fixedTime => (float)s_Time;
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static int captureFramerate { get; set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); else s_TimeScale = value; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
            s_Unscaled += dt;
            s_Realtime += dt;
            frameCount++;
        }

        internal static void ResetTime()
        {
            s_Time = s_Unscaled = s_Realtime = 0;
            s_TimeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
