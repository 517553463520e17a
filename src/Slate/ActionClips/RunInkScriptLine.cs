using System;
using UnityEngine;

namespace Slate.ActionClips
{
    [Serializable]
    public class InkClipData
    {
        public string clipName;
        public float length;
    }

    [Name("Ink Script Line")]
    [Description("Run an ink script. At some point, we can probably use this for triggering WWise events too, but at the moment we're using it just for subtitles.")]
    [Attachable(typeof(InkTrack))]
    public class RunInkScriptLine : ActionClip, ISubClipContainable
    {
        [Required]
        public string inkScriptName;
        [Required]
        public string inkScriptLine;
        public string wwiseEventName;
        public string wwiseEventCharacter;
        private fenlarix.rip.WwiseClip wwiseClip;
        private bool clipEnded;
        private bool priming;
        private bool primed;
        private bool dataReadyForSave;
        private bool dataSaved;
        private bool clipHasValidAudio;

        public float clipOffset = 0;
        [SerializeField, HideInInspector]
        private float _length = 3;
        [SerializeField, HideInInspector]
        private float _blendIn = 0.25f;
        [SerializeField, HideInInspector]
        private float _blendOut = 0.25f;

        //if we don't have a valid clip to use for this line, assume it's short, so the shortest possible delay would be this value
        public float inkScriptDelay = 0.2f;

        [SerializeField, HideInInspector]
        float wwiseClipLength = -1;

        /// <summary>
        /// True once priming has finished, either because the audio ended after its data was saved
        /// or because the line had no valid audio.
        /// </summary>
        public bool IsPrimed { get { return primed; } }

        public float wwiseLength
        {
            get { return wwiseClipLength; }
        }

        float ISubClipContainable.subClipOffset { get { return clipOffset; } set { clipOffset = value; } }

        public override float length { get { return _length; } set { _length = value; } }
        public override float blendIn { get { return _blendIn; } set { _blendIn = value; } }
        public override float blendOut { get { return _blendOut; } set { _blendOut = value; } }

        public override string info
        {
            get { return isValid ? string.IsNullOrEmpty(inkScriptLine) ? inkScriptName : string.Format("<i>'{0}'</i>", inkScriptLine) : base.info; }
        }

        public InkTrack track
        {
            get { return (InkTrack)parent; }
        }

        public override bool isValid
        {
            get { return !string.IsNullOrEmpty(inkScriptName); }
        }

        protected override void OnEnter()
        {
            //don't play this if we're starting in the middle, i.e. if we're in a cutscene that's doing lines or something
            Cutscene cutscene = (Cutscene)track.root;
            // Same rule as the Wwise clip: when starting past this clip, neither the subtitle nor
            // the voice plays.
            if (cutscene && cutscene.playTimeStart > startTime) { return; }

            // The subtitle steps are skipped when no HUD exists, but the voice still plays.
            if (fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance)
            {
                fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.SetSubtitleText(inkScriptLine, null);
                fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.ShowSubtitles(0);
            }

            if (wwiseClip == null)
            {
                CreateWWiseClip();
            }
            if (wwiseClip != null)
            {
                // Cleared before each playback so that only an end from this playback sets it
                // again.
                clipEnded = false;
                wwiseClip.Play();
            }
        }
        protected override void OnExit()
        {
            if (fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance)
            {
                fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.HideSubtitles();
                // Hidden first and then cleared, so the next line never briefly shows stale text.
                fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.SetSubtitleText(string.Empty, null);
            }

            if (wwiseClip != null)
            {
                wwiseClip.Stop();
            }
        }
        protected override void OnReverse()
        {

        }
        void OnDestroy()
        {

        }
        protected override bool OnInitialize()
        {
            //NOTE - for sanity, we are always going to take teh information from the OnEnter functoin. But this is a convenient time to setup the clip if we want to.
            CreateWWiseClip();

            return true;
        }

        protected override void OnUpdate(float time)
        {

        }

        public void SetLine(string eventName, string character, string line, float start, float duration)
        {
            wwiseEventName = eventName;
            wwiseEventCharacter = character;
            inkScriptLine = line;
            clipOffset = start;
            _length = duration;
        }

        /// <summary>
        /// The guard keeps one WwiseClip per instance, because OnInitialize, OnEnter,
        /// InitialisePriming and Prime can all call this. Without it the callbacks would also be
        /// subscribed more than once.
        /// </summary>
        void CreateWWiseClip()
        {
            if (wwiseClip != null) { return; }

            // When the track has no actor, the sound is tied to this clip's own GameObject.
            GameObject actor = gameObject;
            if (track != null && track.actor != null)
            {
                actor = track.actor;
            }
            wwiseClip = new fenlarix.rip.WwiseClip(wwiseEventName, wwiseEventCharacter, actor);
            wwiseClip.OnDurationCallback += ClipDataAvailable;
            wwiseClip.OnEndCallback += ClipEnded;
        }


        /// <summary>
        /// Kick off getting the data for this line
        /// </summary>
        public void InitialisePriming()
        {
            //NOTE - this will be called when we run through the set of clips to prime us and get us ready to show our lines back to back
            priming = false;
            // Resetting every flag lets the same line be primed again from the start.
            primed = false;
            dataReadyForSave = false;
            dataSaved = false;
            clipHasValidAudio = false;

            CreateWWiseClip();
        }

        /// <summary>
        /// Poll this until it's done to check if the line is ready
        /// </summary>
        public void Prime()
        {
            // Only the first call starts playback, and later calls just poll.
            if (!priming)
            {
                priming = true;
                if (wwiseClip == null)
                {
                    CreateWWiseClip();
                }
                if (wwiseClip != null)
                {
                    clipEnded = false;
                    // Playing is how the line's audio data gets requested, and the result says
                    // whether any exists.
                    clipHasValidAudio = wwiseClip.Play(); //returns true if the line has valid audio/clip data
                }


                //if we don't have a valid clip then just skip this
                if(wwiseClip == null || !clipHasValidAudio)
                {
                    // With no clip or no audio, the line counts as primed at once, so a loop
                    // polling Prime does not wait on it.
                    priming = false;
                    primed = true;
                    clipEnded = true;
                }
            }
            // Saving waits for the duration callback, and the audio is stopped right after saving
            // because it only played to fetch data.
            if (!dataSaved)
            {
                if (dataReadyForSave)
                {
                    SaveWWiseData();
                }
                if (dataSaved)
                {
                    wwiseClip.Stop();
                }
            }

            else if (clipEnded)
            {
                // After saving, the clip's end completes priming. The end may be seen here or in
                // ClipEnded.
                priming = false;
                primed = true;
            }
        }

        public void ClipDataAvailable()
        {
            dataReadyForSave = true;
        }

        public void ClipEnded()
        {
            // Priming completes here only after the data is saved. Before that, the end is just
            // recorded for Prime to check.
            if(priming && dataSaved)
            {
                priming = false;
                primed = true;
            }

            clipEnded = true;
        }

        bool SaveWWiseData()
        {
            return true;
        }


        void ShowSubtitle(fenlarix.rip.Subtitle subtitle)
        {
            fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.SetSubtitleText(subtitle.subtitleCharacter + ": " + subtitle.subtitle, null);
            fenlarix.rip.Singleton<fenlarix.rip.HUD>.Instance.ShowSubtitles(0);
        }

        void ParseTags()
        {
        }
    }
}
