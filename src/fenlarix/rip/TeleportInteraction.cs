/*
 * An interaction that moves configured entities to target poses as soon as it starts. Each
 * TeleportObject entry names an EntitySO whose Root is moved to a Transform or MarkerSO pose. The
 * static TeleportObject method writes both the transform and, if one is present, the Animator
 * root. Touch, target-reached, UI and auto-start hooks compare TriggerType directly, StartOnly and
 * CustomStart go through InteractionHelpers.CheckStart, and an aggregate start begins it
 * regardless of trigger type. It ends only when an aggregate ends and the wrapper reports all
 * aggregates complete.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
#pragma warning disable 67
    /// <summary>
    /// One teleport target: the entity to move and where to place it.
    /// </summary>
    [System.Serializable]
    public sealed class TeleportObject
    {
        [HideInInspector]
        public GameObject character;

        public EntitySO entity;

        /// <summary>
        /// If both teleportLocation and teleportLocationMarker are set, the marker's pose wins
        /// because it is applied second. If neither is set, the entity goes to the world origin
        /// with identity rotation.
        /// </summary>
        public Transform teleportLocation;
        public MarkerSO teleportLocationMarker;
    }

    public sealed class TeleportInteraction : MonoBehaviour, IInteraction
    {
        [SerializeField]
        [HideInInspector]
        private Interaction wrapper;

        [SerializeField]
        [HideInInspector]
        private bool isRunning;

        [SerializeField]
        private InteractionTrigger startOn = InteractionTrigger.StartOnTouch;

        [SerializeField]
        private List<TeleportObject> teleportData = new List<TeleportObject>();

        /*=======================================================================*/

        private void Teleport()
        {
            foreach (var data in teleportData)
            {
                // Entries whose entity has no live Root are skipped without logging.
                var obj = data.entity.Root;
                if (obj)
                {
                    Vector3 newPosition = Vector3.zero;
                    Quaternion newRotation = Quaternion.identity;
                    if (data.teleportLocation != null)
                    {
                        newPosition = data.teleportLocation.position;
                        newRotation = data.teleportLocation.rotation;
                    }

                    if (data.teleportLocationMarker != null)
                    {
                        newPosition = data.teleportLocationMarker.position;
                        newRotation = data.teleportLocationMarker.rotation;
                    }

                    TeleportObject(obj, newPosition, newRotation);
                }
            }
        }

        /// <summary>
        /// Public so other code can reuse the same pose update. A null or destroyed object only
        /// logs an error.
        /// </summary>
        public static void TeleportObject(GameObject obj, Vector3 newPosition, Quaternion newRotation)
        {
            if (obj)
            {
                obj.transform.position = newPosition;
                obj.transform.rotation = newRotation;

                var animator = obj.GetComponent<Animator>();
                if (animator)
                {
                    // Also sets the Animator's root position and rotation so they match the moved
                    // transform.
                    animator.rootPosition = newPosition;
                    animator.rootRotation = newRotation;
                }
                Debug.Log("Teleported: " + obj.name + " to pos: " + newPosition.ToString() + ", rot: " + newRotation.ToString());
            }
            else
            {
                Debug.LogError("Asked to teleport an object, but no valid object given");
            }
        }

        /// <summary>
        /// Teleport runs before OnInteractionStarted fires, so listeners see the entities already
        /// moved.
        /// </summary>
        private bool StartInteraction()
        {
            if (isRunning)
                return false;

            isRunning = true;

            Teleport();

            OnInteractionStarted?.Invoke(this);

            return true;  // Starting this interaction successful
        }

       

        /// <summary>
        /// Unsubscribes from the given interaction even when it returns early below. While the
        /// wrapper exists and reports incomplete aggregates, the interaction keeps running; with no
        /// wrapper, that check is skipped and it ends at once.
        /// </summary>
        private void EndInteraction(IInteraction interaction)
        {
            interaction.OnInteractionEnded -= EndInteraction;

            if (wrapper && !wrapper.AggregatesComplete)
                return;

            OnInteractionEnded?.Invoke(this);
            isRunning = false;
        }

        /// <summary>
        /// Clears the running flag without raising OnInteractionEnded.
        /// </summary>
        private void TerminateInteraction()
        {
            isRunning = false;
        }

        #region IInteraction

        Interaction IInteraction.Wrapper
        {
            get => wrapper;
            set => wrapper = value; 
        }
        

        /// <summary>
        /// Unlike the other IInteraction members here, this one is public. It is backed by the
        /// serialized startOn field, which defaults to StartOnTouch.
        /// </summary>
        public InteractionTrigger TriggerType { 
            get => startOn;
        }


        bool IInteraction.BlockingMovement
        {
            get => false;
        }

        bool IInteraction.Active
        {
            get => true;
        }

        bool IInteraction.Running
        {
            get => isRunning;
        }

        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;

        public event InteractionExited OnInteractionExited
        {
           add { }
           remove { }
        }
        #endregion

        #region IInteractionBehaviour

        public void OnAwake() { }

        public void OnInitialise() { }

        public void OnStart() { }

        #endregion

        #region MonoBehaviorMethods

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper( this );
        }


        #endregion

        #region IInteractionTrigger

        bool IInteraction.OnTargetReached(GameObject other)
        {
            if (isRunning || TriggerType != InteractionTrigger.StartOnTargetReached)
                return false;
            return StartInteraction();
        }

        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            if (isRunning || TriggerType != InteractionTrigger.StartOnTouch)
                return false;
            return StartInteraction();
        }

        void IInteraction.OnTriggerExit(GameObject other) { }

        bool IInteraction.OnUISelect()
        {
            if (isRunning || TriggerType != InteractionTrigger.StartOnUI)
                return false;
            return StartInteraction();
        }

        #endregion

        #region IInteractionAggregation

        bool IInteraction.OnAutoStart()
        {
            if (isRunning || TriggerType != InteractionTrigger.AutoStart)
                return false;
            return StartInteraction();
        }

        bool IInteraction.OnStartOnly()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
                return StartInteraction();
            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
                return StartInteraction();
            return false;
        }

        /// <summary>
        /// Starts regardless of startOn; StartInteraction still refuses if the interaction is
        /// already running.
        /// </summary>
        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
            StartInteraction();
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
            EndInteraction(aggregate);
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
            TerminateInteraction();
        }

        #endregion
    }
}
