/*
 * Conversation data types: a subtitle line, a player choice, a spoken line and the node that
 * groups them. Utterance carries a line's audio event, speaker and animation data, and answers
 * AudioProxy polling by asking Conversation for its play position. It forwards the Wwise
 * end-of-event callback to its ConversationNode, which passes itself on to its Conversation.
 * ConversationNode ties one utterance and subtitle to a list of choices and to the Conversation
 * that owns it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    [System.Serializable]
    public struct Subtitle
    {
        public string subtitleName;
        public string subtitleCharacter;
        public string subtitle;

        public Subtitle(string subtitleName, string subtitleCharacter, string subtitle)
        {
            this.subtitleName = subtitleName;
            this.subtitleCharacter = subtitleCharacter;
            // Only the subtitle text is trimmed; the name and character are stored as given.
            this.subtitle = subtitle.Trim();
        }
    }

    public sealed class Utterance : AudioProxy, WwiseProxy
    {
        // Inspector-Assigned Properties:
        public string _eventName;
        public string _character;
        public float delay;	// Amount of time to wait before speaking

        // Game-Assigned Properties:
        public GameObject speaker;

        /// <summary>
        /// The constructor leaves eventID at 0 and feeling at its neutral default.
        /// </summary>
        public uint eventID;
        public int fadeTime = 500;

        private ConversationNode owner;
        private int animGesture;
        private int animVariant;
        private int position;
        /// <summary>
        /// Stored as the Animator hash of the name, not as the name itself.
        /// </summary>
        private int _feeling = Animator.StringToHash("f_neutral");
        private bool playing;
        private bool _breakAfterLine;
        private string _cameraMapping = string.Empty;
        private string _trigger = string.Empty;

        public Utterance(string eventName, string character, float delay, 
            GameObject speaker, ConversationNode owner, int animGesture, int animVariant, bool breakAfterLine,
            string _cameraMapping, string _trigger)
        {
            this._eventName = eventName;
            this._character = character;
            this.speaker = speaker;
            this.delay = delay;
            this.owner = owner;
            this.animGesture = animGesture;
            this.animVariant = animVariant;
            this._breakAfterLine = breakAfterLine;
            this._cameraMapping = _cameraMapping;
            this._trigger = _trigger;
        }

        // Property Accessors

        public ConversationNode node { get { return owner; } }

        // AudioProxy implementation

        bool AudioProxy.isPlaying
        {
            get
            {
                UpdatePosition();
                return playing;
            }
        }

        int AudioProxy.time
        {
            get
            {
                UpdatePosition();
                return position;
            }
        }

        /// <summary>
        /// isPlaying and time both poll through here, so each read queries Conversation afresh;
        /// while the game is paused the playing flag still updates, but the position is held at its
        /// last value.
        /// </summary>
        private bool UpdatePosition()
        {
            int oldPosition = position;

            playing = Conversation.GetSourcePlayPosition(this, out position);

            if (GameState.Paused)
            {
                position = oldPosition;
            }

            return playing;
        }

        /// <summary>
        /// Stopping goes through the owning node's Conversation, which receives this utterance.
        /// </summary>
        void AudioProxy.Stop()
        {
            node.conversation.Stop(this);
        }

        // WwiseProxy implementation

        public string eventName { get { return _eventName; } }
        public string character { get { return _character; } }
        /// <summary>
        /// A fixed -1 rather than a measured length.
        /// </summary>
        public float duration { get { return -1; } }
        public GameObject gameObject { get { return speaker; } }

        public int gesture { get { return animGesture; } }
        public int variant { get { return animVariant; } }

        /// <summary>
        /// Unlike the other accessors, feeling can be changed after construction.
        /// </summary>
        public int feeling { get { return _feeling; } set { _feeling = value; } }
        public bool breakAfterLine { get { return _breakAfterLine; } }
        public string cameraMapping { get { return _cameraMapping; } }
        public string trigger { get { return _trigger; } }

        uint WwiseProxy.eventID { get { return eventID; } }

        /// <summary>
        /// Only the end-of-event callback matters, and only when there is an owning node, which
        /// hands it on to its Conversation.
        /// </summary>
        void WwiseProxy.AkEventCallback(System.Object cookie, AkCallbackType type, System.Object info)
        {
            if (type == AkCallbackType.AK_EndOfEvent && owner != null)
            {
                owner.AkEventFinished();
            }
        }
    }

    /// <summary>
    /// Choice.
    /// </summary>
    [System.Serializable]
    public struct Choice
    {
        public string subtitle;
        public int choice;

        public Choice(string subtitle, int choice)
        {
            this.subtitle = subtitle;
            this.choice = choice;
        }
    }

    /// <summary>
    /// A ConversationNode represents a single line of conversation between characters, an authored unit of dialogue
    ///  between the player and NPCs, etc.
    /// Two important members of a ConversationNode are 'conversation' and 'utterance.speaker'.
    ///  The former identifies the Conversation object which owns and manages this node; the latter is the current
    ///  speaker's GameObject.
    /// </summary>
    public sealed class ConversationNode
    {
        Conversation owner;

        public Utterance utterance;
        public Subtitle subtitle;

        public List<Choice> choices = new List<Choice>();

        /// <summary>
        /// The owner is fixed at construction; utterance, subtitle and choices are filled in
        /// afterwards through the public fields.
        /// </summary>
        public ConversationNode(Conversation owner)
        {
            this.owner = owner;
        }

        // Property Accessors

        public Conversation conversation { get { return owner; } }

        /// <summary>
        /// Null when no utterance is attached; otherwise the utterance's speaker.
        /// </summary>
        public GameObject gameObject { get { return utterance != null ? utterance.gameObject : null; } }

        // Methods

        public void AkEventFinished()
        {
            if (owner != null)
            {
                owner.AkEventFinished(this);
            }
        }
    }
}
