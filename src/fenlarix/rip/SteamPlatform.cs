using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>
	/// Thin MonoBehaviour front for SteamPlatform_Net. Persist is set after the base singleton
	/// setup has run.
	/// </summary>
	public sealed class SteamPlatform : Singleton<SteamPlatform>
    {
        protected override void AwakeSingleton() {
            base.AwakeSingleton();
            Persist = true;
        }
    
        // Start is called before the first frame update
        void Start()
        {
            // Note that this class is itself a wrapper for the
            // unity specific methods of the main class.
            // The point of seperation is to allow the net
            // side of this class to be used on the server and client.
            SteamPlatform_Net.Start();
        }

        /// <summary>
        /// The success flag from SteamPlatform_Net.Stats_Set is dropped here.
        /// </summary>
        public static void Stats_Set(TrackerDataChunk chunk)
        {
            SteamPlatform_Net.Stats_Set(chunk);
        }

        public static void Stats_ResetAll()
        {
            SteamPlatform_Net.Stats_ResetAll();
        }
	}
}
