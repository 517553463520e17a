using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Playables;

namespace fenlarix.rip
{
    // This interaction is used to enable or disable GameObject(s) at specific times in the game.
    // Use this to spawn or remove Actors.
    // A good example is:
    // - When the player sneaks past a guard and opens a new a passageway, a fresh guard can be spawned behind them.
    public sealed class EnablerInteraction : MonoBehaviour, IInteraction
    {                    
        #region Key Hooks
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited { add { } remove { } }

        [SerializeField] [HideInInspector] bool isRunning;

        [SerializeField] [HideInInspector] Interaction wrapper;
        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }        
                
        // List of objects to be enabled or disabled
        [SerializeField] List<ObjectsToEnable> objectsToUpdate = new List<ObjectsToEnable>();
        [System.Serializable]
        public struct ObjectsToEnable
        {
            public GameObject thisObject;
            public bool enabled;
        }

        // given a trigger to start check that it can be satisfied and if it can then let the games rip.
        private bool StartInteraction()
        {
            // Set before the deferred call because Enable does nothing unless isRunning is still
            // true when it fires.
            isRunning = true;
                        
            // Runs a short delay before the objects are activated/deactivated
            Invoke("Enable", 0.01f);

            if (OnInteractionStarted != null)
            {
                OnInteractionStarted(this);
            }
            return true;
        }

        private void InteractionEnded()
        {            
            // This path is never called inside this class; the end is raised from Enable instead,
            // which ignores aggregate state.
            if (wrapper && !wrapper.AggregatesComplete)
            {
                return;
            }
            if (!isRunning) { return; }

            isRunning = false;

            if (OnInteractionEnded != null)
            {
                OnInteractionEnded(this);
            }
        }

        // CASE AUTO-START - Given good timing just let this run to completion then pass away...
        bool IInteraction.OnAutoStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart))
            {
                return StartInteraction();
            }
            return false;
        }

        bool IInteraction.OnStartOnly()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
            {
                return StartInteraction();
            }
            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
            {
                return StartInteraction();
            }
            return false;
        }            
        #endregion

        bool IInteraction.OnTargetReached(GameObject other)
        {
            return false;
        }

        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            return false;
        }

        void IInteraction.OnTriggerExit(GameObject other)
        {
        }

        bool IInteraction.OnUISelect()
        {
            return false;
        }

        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
        }

        /// <summary>
        /// Always reports AutoStart, so only the auto-start path can pass CheckStart; the StartOnly
        /// and CustomStart handlers here always return false.
        /// </summary>
        InteractionTrigger IInteraction.TriggerType { get { return InteractionTrigger.AutoStart; } }

        bool IInteraction.BlockingMovement { get { return false; } }

        bool IInteraction.Active { get { return true; } }

        bool IInteraction.Running { get { return isRunning; } }

        public void OnAwake()
        {
        }
        public void OnInitialise()
        {
        }

        public void OnStart()
        {
        }

        /// <summary>
        /// Public so it can be called directly, but it acts only while a start is pending and it
        /// both applies the list and ends the interaction in one step.
        /// </summary>
        public void Enable()
        {
            if (isRunning)
            {
                string debugMsg = string.Format("EnablerInteraction '{0}' has been fired. ", transform.gameObject.name);
                Debug.Log(debugMsg);

                // run through list of assigned objects
                foreach (ObjectsToEnable objtoEnable in objectsToUpdate)
                {
                    if (objtoEnable.thisObject)
                    {
                        // enable or disable it
                        objtoEnable.thisObject.SetActive(objtoEnable.enabled);

                        string debugMsg2 = string.Format("'{0}' has been set to ", objtoEnable.thisObject.name);
                        debugMsg2 += (objtoEnable.enabled ? "Active" : "INACTIVE");
                        Debug.Log(debugMsg2);
                    }
                }

                // Cleared before raising the end event so a listener that restarts this
                // interaction sees it as not running.
                isRunning = false;
                if (OnInteractionEnded != null)
                {
                    OnInteractionEnded(this);
                }
            }
        }
    }
}
