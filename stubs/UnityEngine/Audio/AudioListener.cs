// Stand-in for UnityEngine's AudioListener (Unity engine): the global volume and pause switch.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static AudioListener() { EngineLoop.Resetting += () => { volume = 1f; pause = false; }; }

        /// <summary>Master volume 0..1.</summary>
        public static float volume { get; set; } = 1f;
        /// <summary>While true, AudioSources don't advance.</summary>
        public static bool pause { get; set; }
    }
}
