using UnityEngine;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class WwiseClip : AudioProxy, WwiseProxy
    {
        public event WWiseClipDurationCallback OnDurationCallback;
        public event WWiseClipDurationCallback OnEndCallback;

        // The wwise event played
        [SerializeField]
        private string _eventName;
        [SerializeField]
        private string _character;

        [SerializeField]
        private GameObject actor;
        [SerializeField]
        public uint eventID;
        [SerializeField]
        private int position;
        [SerializeField]
        private bool playing;
        /// <summary>
        /// -1 means the duration is not known yet. It is filled when the AK_Duration callback
        /// arrives.
        /// </summary>
        [SerializeField]
        private float _duration = -1;

        /// //////////////////////
        // 1. Constructor
        public WwiseClip(string eventName, string character, GameObject actor)
        {
            _eventName = eventName;
            _character = character;
            this.actor = actor;
        }

        /// ///////////////////////
        // 2. Audio functions
        public bool Play()
        {
            eventID = Conversation.PlayEvent(this, null);
            Conversation.PlayLipSync(actor, this);
            // An event ID of 0 means the post failed, and Play reports false.
            if (eventID == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void Stop()
        {
            Conversation.StopDialogueMaster(actor);
            // Clearing these makes the clip read as idle at position 0 until Play is called again.
            eventID = 0;
            playing = false;
            position = 0;
        }
        /// //////////////////////
        // 3. Dialogue functions

        // True if the source is currently playing
        bool AudioProxy.isPlaying
        {
            get
            {
                // Every read queries Conversation again, so isPlaying and time both refresh
                // playing and position.
                UpdatePosition();
                return playing;
            }
        }

        // Current time of the audio clip in seconds
        int AudioProxy.time
        {
            get
            {
                UpdatePosition();
                return position;
            }
        }

        // Retrieves the current position of play. If interrupted due to a pause/resume, caches the current value to prevent desynch of dialogue.
        private bool UpdatePosition()
        {
            int oldPos = position;
            playing = Conversation.GetSourcePlayPosition(this, out position);
            // While paused, the newly read position is thrown away and the previous value kept.
            // The playing flag still takes the fresh query result.
            if (GameState.Paused)
            {
                position = oldPos;
            }
            return playing;
        }

        /// ///////////////////////////
        // 4. Accessors

        // Name of wwise audio event to be played
        public string eventName
        {
            get { return _eventName; }
        }

        // The actor speaking this line.
        public string character
        {
            get { return _character; }
            set { _character = value; }
        }

        // Duration of the audio clip in seconds
        public float duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        GameObject WwiseProxy.gameObject
        {
            get { return actor; }
        }

        // The ID of the wwise audio event
        uint WwiseProxy.eventID
        {
            get { return eventID; }
        }

        /// ////////////////////////////
        // 5. Audio callback handling
        void WwiseProxy.AkEventCallback(System.Object cookie, AkCallbackType type, System.Object info)
        {
            // The info is cast to AkDurationCallbackInfo only for this callback type, because
            // other types carry other info objects.
            if (type == AkCallbackType.AK_Duration)
            {
                AkDurationCallbackInfo durationInfo = (AkDurationCallbackInfo) info;
                duration = durationInfo.fDuration;
                // An event with no subscribers is null, and invoking it would throw.
                if (OnDurationCallback != null)
                {
                    OnDurationCallback();
                }
            }

            if (type == AkCallbackType.AK_EndOfEvent)
            {
                if (OnEndCallback != null)
                {
                    OnEndCallback();
                }
            }
        }
    }
}
