/*
 * Plays a Wwise event on the parent track's actor when timeline playback enters this clip, and
 * stops it on exit or reverse. The sound object is built on first entry and kept, so later entries
 * replay the same instance. Entry is skipped when the cutscene began playing after this clip's
 * start.
 */
using UnityEngine;

namespace Slate.ActionClips
{
    [Name("Wwise Event")]
    [Description("The audio clip will be send to the AudioMixer selected in it's track if any. " + 
        "You can trim or loop the audio by scaling the clip and you can optionaly show subtitles as well.")]
    [Attachable(typeof(ActorWwiseTrack), typeof(DirectorWwiseTrack))]
    public class PlayWwiseEvent : ActionClip, ISubClipContainable
    {
        [Required]
        public string eventName;
        [Required] 
        public string character;
        /// <summary>
        /// Stays null until the first OnEnter creates it; exit and reverse only stop it.
        /// </summary>
        private fenlarix.rip.WwiseClip wwiseClip;

        float ISubClipContainable.subClipOffset { get { return clipOffset; } set { clipOffset = value; } }
        public float clipOffset = 0;
        [Multiline(5)]
        public string subtitlesText;

        [SerializeField, HideInInspector]
        private float _length = 3;
        [SerializeField, HideInInspector]
        private float _blendIn = 0.25f;
        [SerializeField, HideInInspector]
        private float _blendOut = 0.25f;

        public override float length { get { return _length; } set { _length = value; } }
        public override float blendIn { get { return _blendIn; } set { _blendIn = value; } }
        public override float blendOut { get { return _blendOut; } set { _blendOut = value; } }

        public override bool isValid {
            get { return eventName != null && eventName != string.Empty; }
        }

        public override string info {
            // With subtitles "Hello", info shows 'Hello' in italics; with no subtitles it shows
            // the event name; an invalid clip falls back to base.info.
            get { return isValid ? string.IsNullOrEmpty(subtitlesText) ? eventName : string.Format("<i>'{0}'</i>", subtitlesText) : base.info; }
        }
        /// <summary>
        /// The explicit cast throws if the parent is not a WwiseTrack.
        /// </summary>
        private WwiseTrack track { get { return (WwiseTrack)parent; } }

        protected override void OnEnter() 
        {
            //don't play this if we're starting in the middle, i.e. if we're in a cutscene that's doing lines or something
            Cutscene cutscene = (Cutscene)track.root;
            // With playTimeStart 10 and startTime 4, the check returns without playing; a clip
            // starting at 12 still plays.
            if (cutscene && cutscene.playTimeStart > startTime) { return; }

            if (wwiseClip == null)
            {
                wwiseClip = new fenlarix.rip.WwiseClip(eventName, character, track.actor );
            }
            if (wwiseClip != null)
            {
                wwiseClip.Play();
            }
        }
        protected override void OnExit() 
        {
            if (wwiseClip != null)
            {
                wwiseClip.Stop();
            }
        }
        /// <summary>
        /// Reverse stops the sound like exit, so scrubbing back before the clip's start silences
        /// it.
        /// </summary>
        protected override void OnReverse() 
        {
            if (wwiseClip != null)
            {
                wwiseClip.Stop();
            }
        }
    }
}
