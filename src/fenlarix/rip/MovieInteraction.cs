/*
 * Interaction component that plays a video clip through a scene-wide video player controller and
 * reports start and end. OnStart finds the controller and subscribes InteractionEnded to its
 * playback-ended event. Each start callback checks its trigger with InteractionHelpers.CheckStart
 * before StartInteraction asks the controller to play. A playback end or an aggregate end closes
 * the interaction and raises the ended event. A termination requisite closes it without raising
 * that event. CloseDownInteraction notifies the HUD, stops the player and clears the running flag.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.Video;

namespace fenlarix.rip {
    [RequireComponent(typeof(InteractableObject)), ExecuteInEditMode]
    public sealed class MovieInteraction : MonoBehaviour, IInteraction {
        #pragma warning disable 0067
        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        event InteractionExited IInteraction.OnInteractionExited { add {} remove {} }
        #pragma warning restore 0067
        
        [SerializeField, HideInInspector] private MovieTexture _movieTexture;
        [SerializeField] private VideoClip _videoClip;
        [SerializeField] private bool movieIsSkippable = true;
        [SerializeField] private bool fadeOutOnMovieEnd = false;

        [SerializeField] private FadeOut.FadeType endFadeType = FadeOut.FadeType.Default; 
        [SerializeField, HideInInspector] private VideoPlayerController _videoPlayer;
        [SerializeField, HideInInspector] private bool _isRunning;
        
        [SerializeField, HideInInspector] private Interaction wrapper;
        [SerializeField, HideInInspector] private bool _blocksMovement;
        
        public InteractionTrigger startOn = InteractionTrigger.CustomStart;

        Interaction IInteraction.Wrapper {
            get => this.wrapper;
            set => this.wrapper = value;
        }

        InteractionTrigger IInteraction.TriggerType => this.startOn;
        bool IInteraction.BlockingMovement => this._blocksMovement;
        bool IInteraction.Active => true;
        bool IInteraction.Running => this._isRunning;
        
        bool IInteraction.OnAutoStart() 
        => InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart)
            && this.StartInteraction();

        bool IInteraction.OnStartOnly()
        => InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly)
            && this.StartInteraction();

        bool IInteraction.OnTargetReached(GameObject other)
        => InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached)
            && this.StartInteraction();

        bool IInteraction.OnTriggerEnter(GameObject other)
        => InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTouch)
            && this.StartInteraction();

        void IInteraction.OnTriggerExit(GameObject other) {
        }

        bool IInteraction.OnUISelect() 
            => InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI)
                && this.StartInteraction();

        bool IInteraction.OnCustomStart()
            => InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart)
                && this.StartInteraction();

        void IInteraction.OnAggregateStart(IInteraction aggregate) 
        {
            if(InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart)) {
                this.StartInteraction();
            }
        }

        void IInteraction.OnAggregateEnd(IInteraction aggregate) 
            => this.InteractionEnded();

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) {
            this.InteractionTerminated();
        }

        private void Awake() {
            // Because of ExecuteInEditMode this also runs in the editor, so the wrapper is created
            // outside play mode as well.
            InteractionHelpers.CreateInteractionWrapper(this);
        }

        public void OnAwake() {
            if (!Application.isPlaying) {
                return;
            }
        }

        public void OnInitialise() {
            // The HUD shows the movie screen as soon as the interaction initialises, before any
            // clip plays.
            Singleton<HUD>.Instance.ShowMovieScreen(true);
        }

        public void OnStart() {
            // This returns early in edit mode, so the scene search and the subscription happen
            // only in play mode.
            if (!Application.isPlaying) {
                return;
            }

            _videoPlayer = FindObjectOfType<VideoPlayerController>();
            if (_videoPlayer)
            {
                // Removing the handler before adding it keeps a repeated OnStart from registering
                // it more than once.
                _videoPlayer.OnMoviePlaybackEnded -= InteractionEnded;
                _videoPlayer.OnMoviePlaybackEnded += InteractionEnded;
            }
            else
            {
                Debug.LogError("Couldn't find Video Player!");
            }
        }

        private bool StartInteraction()
        {
            var result = false;
            // If OnStart found no player, nothing plays and false is returned.
            if (_videoPlayer)
            {
                result = _videoPlayer.Play(_videoClip, fadeOutOnMovieEnd, endFadeType, movieIsSkippable);
                
                // OnMovieStarted is called whatever Play returns, whereas the started event is
                // raised only when Play succeeds.
                this._isRunning = result;
                Singleton<HUD>.Instance.OnMovieStarted(this);
                
                if (this._isRunning) {
                    OnInteractionStarted?.Invoke(this);
                }
            }

            return result;
        }

        private void InteractionEnded() {
            // The running check turns the player's ended event into a no-op once the interaction
            // has already been closed, for example after termination.
            if (!this._isRunning) return;
            this.CloseDownInteraction();
            OnInteractionEnded?.Invoke(this);            
        }

        private void InteractionTerminated() {
            // Termination closes down without raising OnInteractionEnded, so listeners are not
            // told the interaction completed.
            if (!this._isRunning)   return;

            this.CloseDownInteraction();
        }

        private void CloseDownInteraction() {
            // Repeating the guard here keeps the HUD from being notified twice when close-down is
            // reached from more than one path.
            if (!this._isRunning)   return;

            Singleton<HUD>.Instance.OnMovieEnded(this);

            if (_videoPlayer) {
                this._videoPlayer.Stop();
            }

            this._isRunning = false;
        }
    }
}
