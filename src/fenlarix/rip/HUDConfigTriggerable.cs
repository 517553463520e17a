/*
 * Applies a stored HUD visibility mask when triggered and once during level load. In play mode,
 * Awake registers it with the StageCoordinator's scene setup, and OnInitialise applies the mask if
 * triggerUpdateAtLevelLoad is set. When setup completes it unregisters itself, and later setup
 * callbacks return early. Triggering it still reapplies the mask at any time.
 */
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip
{
    [ExecuteInEditMode] // This is so that the triggerable runs when in edit mode... I think.
    public sealed class HUDConfigTriggerable : MonoBehaviour, ITriggerable, ISceneSetup
    {
        private bool sceneSetupDone = false;

        private bool applicationQuitting = false;

        /// <summary>
        /// Bit mask of the HUD elements to show; by default every bit is set.
        /// </summary>
        [SerializeField, HideInInspector] private uint HUDActiveElementFlags = 0xFFFFFFFF;
        [SerializeField] bool triggerUpdateAtLevelLoad = true;

        private bool UpdateHUDConfig()
        {
            // Hiding every element first means only the bits in the mask end up shown, whatever an
            // earlier configuration left visible.
            Singleton<UIElementsConfig>.Instance.HideUIElement(uint.MaxValue, this.gameObject);
            Singleton<UIElementsConfig>.Instance.ShowUIElement(this.HUDActiveElementFlags, this.gameObject);
            return true;
        }

        bool ITriggerable.OnTrigger()
        {
            return UpdateHUDConfig();
        }


        SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.CharacterRoster;
        
        void ISceneSetup.Register()
        {
            Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
        }
        
        void ISceneSetup.Unregister()
        {
            if (Singleton<StageCoordinator>.Instance != null)
            {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
            }
        }
        
        void ISceneSetup.OnSceneBeacon()
        {
        }

        void ISceneSetup.OnAwake()
        {
            if (sceneSetupDone)
            {
                return;
            }
        }

        void ISceneSetup.OnInitialise()
        {
            if (sceneSetupDone)
            {
                return;
            }

            if (triggerUpdateAtLevelLoad && UpdateHUDConfig())
            {
                Debug.Log("HUD configured during a level load.");
            }
        }

        void ISceneSetup.OnStart()
        {
            if (sceneSetupDone)
            {
                return;
            }

        }

        void ISceneSetup.OnSceneSetupComplete()
        {
            if (sceneSetupDone)
            {
                return;
            }

            // Setting the flag before unregistering makes any later setup callback return at once.
            sceneSetupDone = true;
            ((ISceneSetup)this).Unregister();
        }

        private void Awake()
        {
            if (!sceneSetupDone && Application.isPlaying)
            {
                ((ISceneSetup)this).Register();
            }
        }

        /// <summary>
        /// Unregister checks that the coordinator still exists. The quitting flag skips the call
        /// entirely once OnApplicationQuit has run.
        /// </summary>
        private void OnDestroy()
        {
            if (!applicationQuitting && Application.isPlaying)
            {
                ((ISceneSetup)this).Unregister();
            } 
        }

        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }
    }
}
