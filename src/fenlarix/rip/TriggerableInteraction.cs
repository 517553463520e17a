/*
 * An interaction that, on start, calls OnTrigger on a referenced MonoBehaviour implementing
 * ITriggerable and then ends itself shortly afterwards. Every start hook goes through TryTrigger
 * with its own trigger type and proceeds only when the wrapper's trigger type matches. A
 * successful trigger raises OnInteractionStarted and schedules InteractionEnded; a failed one
 * clears the running flag. ExecuteInEditMode makes Awake, and so wrapper creation, run in the
 * editor too.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace fenlarix.rip
{
#pragma warning disable 67
    [ExecuteInEditMode]
    public sealed class TriggerableInteraction : MonoBehaviour, IInteraction
    {
        // Serialized Data
        [SerializeField]
        private MonoBehaviour objectToTrigger;

        [SerializeField]
        [HideInInspector]
        private bool isRunning;

        [SerializeField]
        [HideInInspector] Interaction wrapper;

        //==========================================================================
        // Trigger Logic
        //==========================================================================

        public InteractionTrigger startOn = InteractionTrigger.AutoStart;

        #region IInteractionTrigger

        Interaction IInteraction.Wrapper
        {
            get => wrapper;
            set => wrapper = value;
        }

        InteractionTrigger IInteraction.TriggerType => startOn;

        bool IInteraction.BlockingMovement => false;

        bool IInteraction.Active => true;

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

        bool IInteraction.OnUISelect()
        {
            return TryTrigger( InteractionTrigger.StartOnUI );
        }

        bool IInteraction.OnAutoStart()
        {
            return TryTrigger( InteractionTrigger.AutoStart );
        }

        bool IInteraction.OnStartOnly()
        {
            return TryTrigger( InteractionTrigger.StartOnStartOnly );
        }

        bool IInteraction.OnCustomStart()
        {
            return TryTrigger( InteractionTrigger.CustomStart );
        }

        bool IInteraction.OnTargetReached( GameObject other )
        {
            return TryTrigger( InteractionTrigger.StartOnTargetReached );
        }

        bool IInteraction.OnTriggerEnter( GameObject other )
        {
            return TryTrigger( InteractionTrigger.StartOnTouch );
        }

        void IInteraction.OnTriggerExit( GameObject other ) { }

        /// <summary>
        /// Tried as CustomStart, so it fires only when the wrapper's trigger type is CustomStart.
        /// The result is discarded.
        /// </summary>
        void IInteraction.OnAggregateStart( IInteraction aggregate )
        {
            TryTrigger( InteractionTrigger.CustomStart );
        }

        void IInteraction.OnAggregateEnd( IInteraction aggregate )
        {
            InteractionEnded();
        }

        /// <summary>
        /// Termination is ignored, so isRunning stays as it is.
        /// </summary>
        void IInteraction.OnTerminationRequisiteEnd( IInteraction terminationRequisite )
        {
        }

        public void OnAwake()
        {
        }

        public void OnInitialise()
        {
        }

        public void OnStart()
        {
        }

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper( this );
        }

        #endregion

        /*============================== METHODS  ===============================*/

        private bool TryTrigger( InteractionTrigger triggerType )
        {
            // Requires the wrapper to exist, which Awake arranges, before any start hook is
            // called.
            if ( wrapper.Get( ).TriggerType == triggerType )
                return Trigger( );

            return false;
        }

        private bool Trigger( )
        {
            var success = false;

            if ( !isRunning )
            {
                isRunning = true;

                var msg = string.Format("TriggerableInteraction '{0}' has been triggered. ",
                    transform.gameObject.name );

                Debug.Log(msg);

                var triggerable = GetTriggerable();
                // With no target, or a target that doesn't implement ITriggerable, success stays
                // false and isRunning is reset below.
                if (triggerable != null)
                {
                    success = triggerable.OnTrigger();
                }

                if ( success )
                {
                    // Unity's name-based Invoke calls InteractionEnded after 0.016 seconds, so
                    // renaming that method breaks the delayed end. The started event is raised
                    // after scheduling but before the delayed end runs.
                    Invoke( "InteractionEnded", 0.016f );
                    OnInteractionStarted?.Invoke( this );
                }
                else
                {
                    isRunning = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Reached from the delayed Invoke and from OnAggregateEnd. While the wrapper reports
        /// incomplete aggregates, the call is ignored and the interaction keeps running until a
        /// later OnAggregateEnd. The isRunning check stops a second call from raising the ended
        /// event twice.
        /// </summary>
        private void InteractionEnded()
        {
            if ( wrapper && !wrapper.AggregatesComplete )
                return;
            
            if ( !isRunning )
                return;
            isRunning = false;
            OnInteractionEnded?.Invoke( this );
        }

        /// <summary>
        /// Returns null when no object is set or when the object does not implement ITriggerable.
        /// </summary>
        public ITriggerable GetTriggerable()
        {
            if ( objectToTrigger != null )
            {
                var trigger = objectToTrigger as ITriggerable;
                return trigger;
            }
            return null;
        }

        /// <summary>
        /// The target is read only at trigger time, so a change here affects the next trigger.
        /// </summary>
        public void SetObjectToTrigger( MonoBehaviour toTrigger )
        {
            objectToTrigger = toTrigger;
        }
    }
}
