/*
 * An interaction that, once started, stays running until outside code calls EndInteraction. It can
 * start through OnAutoStart when its trigger is AutoStart, or through OnStartOnly when
 * InteractionHelpers.CheckStart allows StartOnStartOnly. Every other start hook returns false, and
 * aggregate start and end are ignored.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class WaitUntilNotifiedInteraction : MonoBehaviour, IInteraction
    {
        /*=========================== INTERNAL STATE ============================*/

        [SerializeField] [HideInInspector]
        private Interaction _wrapper;

        [SerializeField] [HideInInspector]
        private bool _isRunning;

        /// <summary>
        /// Reported as BlockingMovement. Only serialized data sets it, since nothing here writes to
        /// it.
        /// </summary>
        [SerializeField] [HideInInspector]
        private bool _isBlockingMovement;

        /// <summary>
        /// Defaults to AutoStart. Only AutoStart and StartOnStartOnly can start this interaction.
        /// </summary>
        [SerializeField]
        private InteractionTrigger _interactionTrigger = InteractionTrigger.AutoStart;

        #region IInteractionTrigger

        bool IInteraction.Active => true;
        bool IInteraction.BlockingMovement => _isBlockingMovement;

        bool IInteraction.Running => _isRunning;

        InteractionTrigger IInteraction.TriggerType => _interactionTrigger;

        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;

        public event InteractionExited OnInteractionExited
        {
            add { }
            remove { }
        }

        Interaction IInteraction.Wrapper
        {
            get => _wrapper;
            set => _wrapper = value;
        }

        #endregion

        #region MEMBER_METHODS

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper( this );
        }

        #endregion

        #region IInteractionBehaviour

        public void OnAwake()
        {
        }

        public void OnInitialise()
        {
        }

        public void OnStart()
        {
        }

        #endregion

        #region IInteractionAggregation

        /// <summary>
        /// Termination clears the flag without raising OnInteractionEnded, so listeners are not
        /// notified.
        /// </summary>
        void IInteraction.OnTerminationRequisiteEnd( IInteraction aggregate )
        {
            _isRunning = false;
        }

        void IInteraction.OnAggregateEnd( IInteraction aggregate )
        {
        }

        void IInteraction.OnAggregateStart( IInteraction aggregate )
        {
        }

        /// <summary>
        /// Checks the serialized field directly rather than going through
        /// InteractionHelpers.CheckStart.
        /// </summary>
        bool IInteraction.OnAutoStart()
        {
            if ( _interactionTrigger != InteractionTrigger.AutoStart )
                return false;

            return StartInteraction( );
        }

        bool IInteraction.OnStartOnly()
        {
            if ( InteractionHelpers.CheckStart( this, InteractionTrigger.StartOnStartOnly ) )
                return StartInteraction( );

            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            return false;
        }

        bool IInteraction.OnTargetReached( GameObject other )
        {
            return false;
        }

        bool IInteraction.OnTriggerEnter( GameObject other )
        {
            return false;
        }

        void IInteraction.OnTriggerExit( GameObject other )
        {
        }

        bool IInteraction.OnUISelect()
        {
            return false;
        }
        #endregion

        /*============================== METHODS  ===============================*/

        private bool StartInteraction( )
        {
            // A second start while running returns false and leaves the current run in place.
            if ( _isRunning )
                return false;

            _isRunning = true;

            OnInteractionStarted?.Invoke( this );

            return true;  // Starting this interaction successful
        }

        /// <summary>
        /// The public notification point. It does not check the running flag, so each call raises
        /// OnInteractionEnded, even if the interaction never started or has already ended.
        /// </summary>
        public void EndInteraction()
        {
            _isRunning = false;

            OnInteractionEnded?.Invoke( this );
        }
    }
}
