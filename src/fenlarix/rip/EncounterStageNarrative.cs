/*
 * Runs a narrative stage: it gives the configured Conversation the config's ink story, starts it
 * and waits for it to end. On end it reads ink variables named in the config through the
 * StoryStateController to choose the result, then passes that result on through the base class.
 * Terminate detaches from the conversation and ends it when it is a Conversation.
 */
using Ink.Runtime;
using System;
using UnityEngine;

namespace fenlarix.rip
{
    public class EncounterStageNarrative : EncounterStage
    {
        public EncounterStageConfigDataNarrativeSO dataSO = null;

        public EncounterStageNarrative()
        {

        }

        public override EncounterStageType Type => EncounterStageType.Narrative;

        public override void BuildStage() { }

        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStageNarrative '{0}' has begun", name);

            // The as-cast yields null for a config asset of another type; DoConversation then
            // returns early and the stage never reports a result.
            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataNarrativeSO;
            DoConversation();
        }

        public override void Terminate()
        {
            // The handler is removed whenever the configured interaction exists, but the
            // conversation is only told to end when it is a Conversation.
            var interaction = dataSO?.data?.conversationSO?.Interaction?.Get();
            if (interaction != null)
            {
                (interaction as Conversation).OnInteractionEnded -= OnConversationDone;
            }

            if (!(interaction is Conversation))
            {
                return;
            }

            (interaction as Conversation).TerminateConversation();
        }

        void Awake()
        {

        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        void DoConversation()
        {

            if (dataSO == null) { return; }

            var conversationSO = dataSO ? dataSO.data?.conversationSO : null;
            var conversation = conversationSO ? conversationSO.Interaction?.Get() : null;

            // Removing the handler before adding it leaves at most one subscription if
            // DoConversation runs again for the same conversation, so OnConversationDone fires
            // once per end.
            if (conversation != null)
            {
                // Register for the end of the conversation
                (conversation as Conversation).OnInteractionEnded -= OnConversationDone;
                (conversation as Conversation).OnInteractionEnded += OnConversationDone;

                // Start the conversation
                (conversation as Conversation).SetStory(dataSO.Story);
                (conversation as Conversation).StartConversation(false);

                conversation.OnCustomStart();
            }
        }

        /// <summary>
        /// It unsubscribes from the configured conversation rather than from the interaction passed
        /// in.
        /// </summary>
        public void OnConversationDone(IInteraction interaction)
        {
            // Stop listening to this conversation
            var conversation = dataSO?.data?.conversationSO?.Interaction?.Get();
            if (conversation != null)
            {
                (conversation as Conversation).OnInteractionEnded -= OnConversationDone;
            }

            // Finish our stage
            eEncounterStageResult result = CheckInkVariablesForResult();

            Debug.LogFormat("Stage {0} ended with result {1}", name, result.ToString());
            FireSequenceResultCallback(result);
        }

        // The ink variables we listen for are set in the stage's config data.
        eEncounterStageResult CheckInkVariablesForResult()
        {
            // Variables are checked in fixed order: win, draw, lose, then loseB. The first one
            // that is true decides, so with both win and lose true the result is RoundWin. Draw
            // maps to EncounterEnd_Intermediate, and when none is true the result falls back to
            // RoundWin.
            if (CheckInkVal(dataSO?.data?.winInkVariable))
            {
                return eEncounterStageResult.RoundWin;
            }

            if (CheckInkVal(dataSO?.data?.drawInkVariable))
            {
                return eEncounterStageResult.EncounterEnd_Intermediate;
            }

            if (CheckInkVal(dataSO?.data?.loseInkVariable))
            {
                return eEncounterStageResult.RoundLose;
            }
            
            if (CheckInkVal(dataSO?.data?.loseBInkVariable))
            {
                return eEncounterStageResult.RoundLose_RouteB;
            }

            return eEncounterStageResult.RoundWin;
        }

        bool CheckInkVal(string variable)
        {
            bool _out = false;

            // A null or empty name counts as not set, so an unconfigured variable can never select
            // its result.
            if (string.IsNullOrEmpty(variable))
            {
                return false;
            }

            var cont = Singleton<StoryStateController>.Instance;
            _out = cont.QueryVariableState<int>(variable, StoryStateController.QueryType.IsTrue, 0);

            return _out;
        }
    }
}
