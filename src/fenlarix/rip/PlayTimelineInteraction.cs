/*
 * Interaction component that plays a PlayableDirector timeline and detects its end by polling.
 * Start callbacks go through TryPlay, which compares the wrapper's trigger type with the
 * callback's and then calls PlayTimeline. PlayTimeline uses Initialise once per run to raise the
 * started event, position actors and notify the HUD, then calls Play. Update latches
 * timelineStarted when the director is seen running. Once the director stops running, Update calls
 * InteractionEnded, which stops the timeline, resets state and raises the ended event. Running is
 * derived from the director's state and time, not from a stored flag.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
    [ExecuteInEditMode]
    public sealed class PlayTimelineInteraction : MonoBehaviour, IInteraction {

        #pragma warning disable 0067
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        public event InteractionExited OnInteractionExited {
            add {}
            remove {}
        }
        #pragma warning restore 0067

        /// <summary>
        /// Holds the setup tools fetched lazily from the director. The lookup repeats on each
        /// access until a component is found.
        /// </summary>
        private struct Cache {
            public TalvozaTimeLineSetupTools talvozaTools;
        } private Cache cached;

        private TalvozaTimeLineSetupTools TalvozaTools {
            get {
                if (!cached.talvozaTools && timeline != null) {
                    cached.talvozaTools = timeline.GetComponent<TalvozaTimeLineSetupTools>();
                }
                
                return cached.talvozaTools;
            }
        }
        

        public InteractionTrigger startOn = InteractionTrigger.AutoStart;
        [SerializeField] bool disableHUD = true;
        [SerializeField] PlayableDirector timeline = null;

        [SerializeField, HideInInspector] private Interaction wrapper;
        
        Interaction IInteraction.Wrapper {
            get => this.wrapper;
            set => this.wrapper = value;
        }
        InteractionTrigger IInteraction.TriggerType => this.startOn;
        bool IInteraction.BlockingMovement => false;
        bool IInteraction.Active => true;

        bool IInteraction.Running => this.isTimelineRunning();
        
        private bool timelineStarted;
        private bool timelineInitialised;
        
        bool IInteraction.OnUISelect() 
            => this.TryPlay(InteractionTrigger.StartOnUI);
        
        bool IInteraction.OnAutoStart()
            => this.TryPlay(InteractionTrigger.AutoStart);

        bool IInteraction.OnStartOnly()
            => this.TryPlay(InteractionTrigger.StartOnStartOnly);

        bool IInteraction.OnCustomStart()
            => this.TryPlay(InteractionTrigger.CustomStart);

        bool IInteraction.OnTargetReached(GameObject other)
            => this.TryPlay(InteractionTrigger.StartOnTargetReached);

        bool IInteraction.OnTriggerEnter(GameObject other)
            => this.TryPlay(InteractionTrigger.StartOnTouch);

        void IInteraction.OnTriggerExit(GameObject other) {
        }

        void IInteraction.OnAggregateStart(IInteraction aggregate) 
            => this.TryPlay(InteractionTrigger.CustomStart);

        void IInteraction.OnAggregateEnd(IInteraction aggregate)
            => this.InteractionEnded();

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) 
            => this.StopTimeline();


		public void OnAwake() 
        {
            // Clearing the latch lets Update detect the next run from scratch. OnEnable does the
            // same each time the component is re-enabled.
            this.timelineStarted = false;
		}
        
		public void OnEnable() 
        {
			this.timelineStarted = false;
        }

        public void OnInitialise() {
        }

        public void OnStart() {
            
        }


        private bool TryPlay(InteractionTrigger triggerType) {
            var theWrapper = this.wrapper.Get();
            if (theWrapper.TriggerType == triggerType) {
                return this.PlayTimeline();
            }

            return false;
        }
        
        private bool PlayTimeline()
		{
            // Play is refused while a run is latched, while the director still counts as running
            // (for example paused partway through), or when no director is assigned.
            if (!timelineStarted && !isTimelineRunning() && timeline != null)
            {
                this.Initialise();
                this.HitPlayOnTimeline();

                Debug.Log("Timeline state: " + timeline.state.ToString());
                return true;
            }

			return false;
        }

        private void HitPlayOnTimeline()
        {
            timeline.Play();
            Debug.Log("Timeline has Hit Play.");
        }

        private void Initialise() {
            // Initialise runs once per run. The flag is cleared only in StopTimeline after a
            // latched run, so the started event and HUD notification are not repeated.
            if (this.timelineInitialised) {
                return;
            }
            
            this.OnInteractionStarted?.Invoke(this);

            var talvozaTools = this.TalvozaTools;
            if (talvozaTools) {
                talvozaTools.PositionActors();    
            }
            if(this.disableHUD) {
                var hud = Singleton<HUD>.Instance;
                hud?.OnTimelineStarted(this);
            }

            this.timelineInitialised = true;
        }

        private void StopTimeline()
		{
            // The director is always stopped. Tool teardown, the HUD notification and the flag
            // resets happen only if Update latched the run.
            timeline.Stop();
			if(timelineStarted)
            {
                var talvozaTools = this.TalvozaTools;
                if (talvozaTools) {
                    talvozaTools.TimelineStop();    
                }
                
				Debug.Log("Timeline stopped.");

				if(disableHUD)
				{
					var hud = Singleton<HUD>.Instance;
                    hud?.OnTimelineEnded(this);

				}

				timelineStarted = false;
				this.timelineInitialised = false;
			}
		}

        private void InteractionEnded() {
            // This is read before StopTimeline clears the latch, so the ended event is raised only
            // for a run that Update had seen start.
            var wasRunning = this.timelineStarted;
            this.StopTimeline();

            if (!wasRunning) {
                return;
            }

		    this.OnInteractionEnded?.Invoke(this);
        }
        

        private void Awake() {
            InteractionHelpers.CreateInteractionWrapper(this);
        }
        private void Update() 
        {
			// The start is latched on the first frame the director is seen running, whether this
			// component or other code started it.
			if(!timelineStarted)
            {
				timelineStarted = isTimelineRunning();

				if(timelineStarted)
                {
					Debug.Log("Timeline Started");
				}
			}
            
            // If running and no longer playing, it must have ended.

			if(timelineStarted && !isTimelineRunning()) {
				InteractionEnded();
            }
        }


        private bool isTimelineRunning()
        {

            bool timelinePlaying = false;

            if(timeline != null)
            {
                // The director counts as running while playing, or while its time lies strictly
                // between initialTime and duration. For example, with initialTime 0 and duration
                // 10, a paused director at time 4 counts as running, but one at 0 or 10 does not.
                timelinePlaying = timeline.state == PlayState.Playing || (timeline.time > timeline.initialTime && timeline.time < timeline.duration);
            }

            return timelinePlaying;
        }
    }
}
