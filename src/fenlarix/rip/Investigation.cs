/*
 * Runs an investigation made of required clues, which must all be found before it ends, and
 * optional clues, which are switched on with them but never counted. It plugs into the interaction
 * system through IInteraction. Awake creates the wrapper, OnAwake links every clue back to this
 * object, OnInitialise caches the main camera, and OnStart subscribes to each required clue not
 * yet found. A matching start trigger tells the HUD, activates the clues, raises
 * OnInteractionStarted and switches to the focus camera. Each clue that ends is crossed off, and
 * once all required clues are found, or the investigation is terminated, the camera goes back to
 * the main one and the HUD is told.
 */
namespace fenlarix.rip
{
	using System.Collections.Generic;
	using UnityEngine;

    [ExecuteInEditMode]
	public sealed class Investigation : MonoBehaviour, IInteraction
	{
        [SerializeField]
        private Clue[] clues;

        [SerializeField]
        private Clue[] optionalClues;

        [SerializeField, HideInInspector]
        private Interaction wrapper;

        [SerializeField, HideInInspector]
        private CameraDirector cameraDirector;

        [SerializeField, ShowInInspector]
        private Camera _focusPointCamera;
        /// <summary>
        /// Resolves lazily. When no camera is assigned, or the assigned one was destroyed (Unity's
        /// bool check treats that as false), the camera is read from the settings asset's instance
        /// and cached. If that instance is null, the field stays null and the lookup runs again on
        /// the next call.
        /// </summary>
        private Camera FocusPointCamera
        {
            get
            {
                if(!_focusPointCamera && _focusPointCameraSO)
                {
                    _focusPointCamera = _focusPointCameraSO.Instance?.Camera;
                }
                return _focusPointCamera;
            }
        }

        [SerializeField]
        private CameraSettingsSO _focusPointCameraSO;

        [SerializeField]
        private GameObject _focusPointTarget;

		/// <summary>
		/// Reads the lazy property, so this check may also resolve and cache the camera.
		/// </summary>
		bool HasFocusCamera => FocusPointCamera != null;

        /// <summary>
        /// Required clues crossed off so far. Completion compares its count with clues.Length, and
        /// CrossOffClue only adds entries that are in clues.
        /// </summary>
        private List<Clue> cluesDiscovered = new List<Clue>();

        public InteractionTrigger startOn;

        /// <summary>
        /// Gates both the end path and the termination path, so neither acts unless the
        /// investigation has started.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool _isRunning;

        private void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper(this);
        }

        public void OnAwake()
        {
            InitialiseClues();
		}

		public void OnInitialise()
		{
            // Only set here, and CloseDownInteraction later restores it.
            _mainCamera = Camera.main;
		}

		public void OnStart()
		{
            // Subscribe to the clue events so that we can track our lifetime
            foreach(Clue clue in clues)
            {
                // A clue already found before start is counted at once and is not subscribed. The
                // rest report back through InteractionEnded. Optional clues are never subscribed.
                if(!CrossOffClue(clue))
                {
                    clue.OnInteractionEnded += InteractionEnded;
                }
            }
		}

        private void InitialiseClues()
        {
            // Only logs. The method carries on either way.
            if(clues == null || clues.Length == 0)
            {
                Debug.LogErrorFormat("Critial failure! Investigation '{0}' has no clues!!!", name);
            }

            // Clues must have a reference to us.  In Edit mode, Awake won't run (unless we Ctrl-Z) so always set
            foreach (Clue clue in clues)
            {
                clue.Investigation = this;
            }

            if(optionalClues != null)
            {
                foreach (Clue clue in optionalClues)
                {
                    clue.Investigation = this;
                }
            }
        }

        private void SetCluesActive()
        {
            foreach (Clue clue in clues)
            {
                clue.gameObject.SetActive(true);
            }

            if (optionalClues != null)
            {
                foreach (Clue clue in optionalClues)
                {
                    clue.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns true if the clue has been found and is in our list
        /// </summary>
        /// <param name="clue">The clue to look for</param>
        private bool CrossOffClue(Clue clue)
        {
            bool found = false;
            // Returns false for a null clue, an unfound clue, or a clue that is not in clues. For
            // example, a found clue that exists only in optionalClues is never counted.
            if(null != clue && clue.Found)
            {
                // Compare pointers (not IDs, because the check is between in-scene)
                for(int i = 0; i < clues.Length; ++i)
                {
                    if(clues[i] == clue)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if(found)
            {
                cluesDiscovered.AddUnique(clue);
            }
            return found;
        }

		#region IInteractionStart

		/// <returns>True if the interaction was started</returns>
		private bool InteractionStarted()
        {
            // Alert the GUI system
            HUD.Instance.OnInvestigationStarted(this);

            // Set before the event is raised, so listeners reading Running see true.
            _isRunning = true;

            // Ensure all clues are in their correct state
            SetCluesActive();

            OnInteractionStarted?.Invoke(this);

            FocusCamera(FocusPointCamera);

            // Always reports success, so any trigger that passes CheckStart starts the
            // investigation, even if it is already running.
            return true;
        }

        #endregion

        #region IInteractionEnd

        private void InteractionEnded(IInteraction interaction)
        {
            // Clue endings that arrive before a start or after close-down are ignored, and the
            // handler stays subscribed.
            if (!_isRunning)
            {
                return;
            }

            // OnAggregateEnd passes null. Then nothing is unsubscribed and CrossOffClue returns
            // false, so only the completion check runs.
            if (interaction != null)
                interaction.OnInteractionEnded -= InteractionEnded;

            CrossOffClue(interaction as Clue);

            // If this was the last remaining interaction available to us, then we're finished
            if (cluesDiscovered.Count == clues.Length)
            {
                // With three required clues, the third distinct found clue brings the count to 3
                // and ends the investigation. Listeners hear about it before the camera and HUD
                // are reset.
                OnInteractionEnded?.Invoke(this);

                CloseDownInteraction();
            }
        }

        private void InteractionTerminated()
        {
            if (!_isRunning)
            {
                return;
            }

            // Passes termination on to every clue, required and optional, then closes down without
            // raising OnInteractionEnded.
            foreach (Clue clue in clues)
            {
                ((IInteraction)clue).OnTerminationRequisiteEnd(this);
            }

            if (optionalClues != null)
            {
                foreach (Clue clue in optionalClues)
                {
                    ((IInteraction)clue).OnTerminationRequisiteEnd(this);
                }
            }
            CloseDownInteraction();
        }

        /// <summary>
        /// Shared by completion and termination. The main camera is only restored when a focus
        /// camera exists, because FocusCamera checks HasFocusCamera and not its argument.
        /// </summary>
        private void CloseDownInteraction()
        {
            // End the investigation
            FocusCamera(_mainCamera);
            _isRunning = false;

            HUD.Instance.OnInvestigationEnded(this);
        }

        #endregion

        #region IInteraction
        #region Properties

        Interaction IInteraction.Wrapper { get => wrapper; set => wrapper = value; }
        InteractionTrigger IInteraction.TriggerType => startOn;
		/// <summary>
		/// Constants: the investigation never blocks movement and always reports itself active.
		/// </summary>
		bool IInteraction.BlockingMovement => false;
        bool IInteraction.Active => true;
        bool IInteraction.Running => _isRunning;

        #endregion

        #region Events

        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        /// <summary>
        /// The empty accessors discard subscribers, so this event never reaches anyone.
        /// </summary>
        public event InteractionExited OnInteractionExited { add { } remove { } }

        #endregion

        #region Starting

        /// <summary>
        /// Each start entry point passes its own trigger to CheckStart along with this object,
        /// whose TriggerType is startOn.
        /// </summary>
        bool IInteraction.OnTargetReached(GameObject other)
        {
            if (InteractionHelpers.CheckStart(this, fenlarix.rip.InteractionTrigger.StartOnTargetReached))
                return InteractionStarted();

            return false;
        }

        bool IInteraction.OnTriggerEnter(GameObject other)
        {
            if (InteractionHelpers.CheckStart(this, fenlarix.rip.InteractionTrigger.StartOnTouch))
                return InteractionStarted();

            return false;
        }

        void IInteraction.OnTriggerExit(GameObject other)
        {
        }

        bool IInteraction.OnUISelect()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI))
                return InteractionStarted();

            return false;
        }
        #endregion ~Starting

        #region Start Types

        bool IInteraction.OnAutoStart()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart))
                return this.InteractionStarted();

            return false;
        }

        bool IInteraction.OnStartOnly()
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
                return InteractionStarted();

            return false;
        }

        bool IInteraction.OnCustomStart()
        {
            if (InteractionHelpers.CheckStart(this, fenlarix.rip.InteractionTrigger.CustomStart))
                return this.InteractionStarted();

            return false;
        }

        /// <summary>
        /// Aggregate starts reuse the CustomStart trigger, and the start result is discarded.
        /// </summary>
        void IInteraction.OnAggregateStart(IInteraction aggregate)
        {
            if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
                this.InteractionStarted();
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
        {
            this.InteractionEnded(null);
        }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
        {
            InteractionTerminated();
        }
        #endregion ~Start Types

        #endregion ~IInteraction

        #region camera work

        /// <summary>
        /// Needs both a focus camera and a director. The director is fetched from
        /// CameraDirector.director the first time it is missing, then cached, and nothing happens
        /// if neither exists.
        /// </summary>
        private void FocusCamera(Camera camera)
        {
            if (!HasFocusCamera)
                return;

            if(cameraDirector == null)
                cameraDirector = CameraDirector.director;

            if (cameraDirector == null)
                return;

            cameraDirector.SetActiveCamera(camera, _focusPointTarget);
        }

        private Camera _mainCamera;

        private Camera currentCamera;
        #endregion ~camera work
    }
}
