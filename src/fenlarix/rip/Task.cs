/*
 * A minimal interaction standing for one objective task. ObjectiveGraph adds it at runtime and
 * assigns its InteractionSO through the wrapper. A start hook succeeds only when
 * InteractionHelpers.CheckStart accepts that hook's trigger type; starting sets the running flag
 * and raises OnInteractionStarted. The task ends only through TaskComplete, called directly or via
 * OnAggregateEnd, which raises OnInteractionEnded. A termination requisite clears the flag without
 * raising any event.
 */
using UnityEngine;

namespace fenlarix.rip
{
#pragma warning disable 67

    public sealed class Task : MonoBehaviour, IInteraction
    {
        [SerializeField] [HideInInspector]
        private Interaction wrapper;

        
        /// <summary>
        /// Guards against starting twice and against ending a task that never started.
        /// </summary>
        [SerializeField] [HideInInspector]
        private bool _isRunning;
        /// <summary>
        /// Defaults to AutoStart. ObjectiveGraph adds this component from code, so tasks created
        /// there begin with this value.
        /// </summary>
        [SerializeField]
        private InteractionTrigger _triggerType = InteractionTrigger.AutoStart;

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper( this );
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

        private bool StartInteraction( )
        {
            if ( _isRunning )
                return false;

            _isRunning = true;
            OnInteractionStarted?.Invoke( this );

            return true;
        }

        /// <summary>
        /// Does nothing unless running. The ended event fires while _isRunning is still true, so
        /// listeners still see the task as running during the callback.
        /// </summary>
        public void TaskComplete( )
        {
            if ( !_isRunning )
                return;

            OnInteractionEnded?.Invoke( this );

            _isRunning = false;
        }
        private void TaskTerminated()
        {
            _isRunning = false;
        }
        #region IInteraction

        bool IInteraction.Active
        {
            get => true;
        }

        bool IInteraction.BlockingMovement
        {
            get => false;
        }

        bool IInteraction.Running
        {
            get => _isRunning;
        }

        InteractionTrigger IInteraction.TriggerType
        {
            get => _triggerType;
        }

        Interaction IInteraction.Wrapper
        {
            get => wrapper;
            set => wrapper = value;
        }

        public event InteractionEnded OnInteractionEnded;

        /// <summary>
        /// Subscriptions are discarded, so handlers added here are never called.
        /// </summary>
        public event InteractionExited OnInteractionExited
        {
            add { }
            remove { }
        }

        public event InteractionStarted OnInteractionStarted;

        void IInteraction.OnTerminationRequisiteEnd( IInteraction terminationRequisite )
        {
            TaskTerminated();
        }

        void IInteraction.OnAggregateEnd( IInteraction aggregate )
        {
            TaskComplete();
        }

        /// <summary>
        /// An aggregate start is handled as a CustomStart request.
        /// </summary>
        void IInteraction.OnAggregateStart( IInteraction aggregate )
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.CustomStart ) )
                StartInteraction();
        }

        bool IInteraction.OnAutoStart()
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.AutoStart ) )
                return StartInteraction();

            return false;
        }

        bool IInteraction.OnStartOnly()
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.StartOnStartOnly ) )
                return StartInteraction();

            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.CustomStart ) )
                return StartInteraction();

            return false;
        }

        bool IInteraction.OnTargetReached( GameObject other )
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.StartOnTargetReached ) )
                return StartInteraction();

            return false;
        }

        bool IInteraction.OnTriggerEnter( GameObject other )
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.StartOnTouch ) )
                return StartInteraction();

            return false;
        }

        void IInteraction.OnTriggerExit( GameObject other )
        {
        }

        bool IInteraction.OnUISelect()
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.StartOnUI ) )
                return StartInteraction();

            return false;
        }

        #endregion
    }
}
