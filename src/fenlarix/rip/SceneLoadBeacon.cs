/*
 * Sends its own scene's name to StageCoordinator once, from Start, which runs after every Awake in
 * the newly loaded scene. The notified flag turns later Notify calls into no-ops.
 */
using UnityEngine;


namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // Scene Beacon
    // Emits notification to known listeners that scene has loaded.
    // ------------------------------------------------------------------------
    public sealed class SceneLoadBeacon : MonoBehaviour {
        bool notified = false;
        void Awake()
        {
        }

        void Start()
        {
            notified = false;
            Notify();
        }

        void OnLevelHasLoaded()
        {
        }

        void Notify()
        {
            if (!notified) {
                Debug.Log("SceneLoadBeacon sending notification of level load.");
                Singleton<StageCoordinator>.Instance
                    .OnSceneAwakeNotification(this.gameObject.scene.name);
                notified = true;
            }
        }
    }
}
