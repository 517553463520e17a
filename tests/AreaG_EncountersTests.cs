/*
 * Runs the encounter system end to end under the test engine loop: an EncounterDirector on an
 * InteractableObject walks a chain of StageSequenceSO stages (timed interactions, ink
 * conversations, combat and a tarot reading). The tests drive time, keys, mouse and raycast hits
 * through EngineLoop, then check which stages ran, the fight music state, played animator states
 * and the director's blackboard. Helpers build the assets and scene objects. Scene records the
 * engine's error and exception counts so that AssertClean compares only what was logged after that
 * point. FighterAnimator stands in for a fighter's animator controller. Grave digging and the
 * animator state behaviours are driven directly, without a director.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area G: encounters, their stages, combat, tarot, grave digging and the animator state behaviours.</summary>
    public class AreaG_EncountersTests : EngineTest
    {
        /// <summary>
        /// The delay interaction is looked up by its assembly-qualified name in the Game assembly;
        /// Type.GetType returns null when that name doesn't resolve. Delay builds its component
        /// from this type.
        /// </summary>
        static readonly Type DelayType = Type.GetType("fenlarix.rip.DelayInteraction, Game");

        /// <summary>
        /// Baselines taken by Scene and compared by AssertClean; a later call to Scene moves them
        /// forward.
        /// </summary>
        int errorsBefore, exceptionsBefore;

        /// <summary>
        /// The scene's HUD, woken and its view stack reset to InGame as at scene load; what it logs while
        /// it builds itself is the HUD's own business, so the job's errors are counted from here.
        /// </summary>
        void Scene()
        {
            // The test fails here at once if the scene has no HUD.
            Assert.NotNull(HUD.Instance);
            // Resets the view stack so each test starts in InGame; G1 checks that the encounter
            // leaves the view state back at InGame.
            GuiViewController.Instance.Initialise();
            // One 20 ms frame lets the HUD finish building and log before the baselines are read.
            EngineLoop.Step(0.02f);
            errorsBefore = EngineLoop.ErrorCount;
            exceptionsBefore = EngineLoop.ExceptionCount;
        }

        void AssertClean()
        {
            // Exceptions are compared before errors, so an exception shows up as an exception
            // mismatch and not as an error count.
            Assert.Equal(exceptionsBefore, EngineLoop.ExceptionCount);
            Assert.Equal(errorsBefore, EngineLoop.ErrorCount);
        }

        /// <summary>A stage asset of the given type and config; links are set by the caller.</summary>
        static StageSequenceSO Stage(string name, EncounterStageType type, EncounterStageConfigDataSO config)
        {
            // Replacing data as a whole leaves onWin, onLose, onDraw and resultOverrides at their
            // defaults, so every caller that chains stages sets them afterwards on the returned
            // asset.
            var so = Asset<StageSequenceSO>(name);
            so.data = new StageSequenceData { stageType = type, configDataSO = config };
            return so;
        }

        /// <summary>A DelayInteraction started by a custom start, ending after the given time.</summary>
        static InteractionSO Delay(string name, float seconds, out MonoBehaviour delay)
        {
            // The component is built from DelayType, and so is its wrapping asset, which is handed
            // back as the InteractionSO that a stage config points to.
            delay = Wrapped<MonoBehaviour>(name, out var so, DelayType);
            // CustomStart means that only the stage running it starts the delay; nothing in the
            // scene starts it on touch.
            Set(delay, "startOn", InteractionTrigger.CustomStart);
            Set(delay, "interactionEndDelay", seconds);
            // Activated only after its fields are set, so the component's enable-time code sees
            // the start trigger and the delay.
            delay.gameObject.SetActive(true);
            return so;
        }

        /// <summary>
        /// The config asset is named after the stage plus "Config", so "Approach" gives
        /// "ApproachConfig".
        /// </summary>
        static StageSequenceSO InteractionStage(string name, InteractionSO interaction)
        {
            var config = Asset<EncounterStageConfigDataInteractionSO>(name + "Config");
            config.data = new EncounterStageConfigDataInteraction { interaction = interaction };
            return Stage(name, EncounterStageType.Interaction, config);
        }

        /// <summary>A director on an interactable object, woken and set up as the scene setup does.</summary>
        EncounterDirector Director(EncounterDirectorData data, InteractionTrigger startOn, out InteractableObject io)
        {
            // Calling Scene here takes the error baselines again, after any fighters, bars or
            // prompts a test built before calling Director, so their setup logs aren't counted.
            Scene();
            // Every director shares the asset name "CryptEncounter"; StopEncounterTriggerable
            // finds its director through this DataSO.
            var dataSO = Asset<EncounterDirectorDataSO>("CryptEncounter");
            dataSO.data = data;
            var director = Wrapped<EncounterDirector>("CryptDirector", out _);
            Set(director, "dataSO", dataSO);
            // An empty array, so nothing extra is triggered when the sequence starts.
            Set(director, "triggerOnSequenceStart", new MonoBehaviour[0]);
            director.startOn = startOn;
            // startOn is set before activation so the interactable sees the chosen trigger when it
            // wakes.
            director.gameObject.SetActive(true);
            io = director.GetComponent<InteractableObject>();
            // OnAwake comes before OnInitialise, the same order the scene setup uses; the director
            // can't be started by touch or custom start until both have run.
            io.OnAwake();
            io.OnInitialise();
            return director;
        }

        /// <summary>
        /// Reads Running through IInteraction; the director converts to it directly, and the delay
        /// components are cast to it by the caller.
        /// </summary>
        static bool Running(IInteraction i) => i.Running;

        /// <summary>A conversation a narrative stage runs; its story comes from the stage's config.</summary>
        static InteractionSO ConversationInScene(out Conversation conversation)
        {
            conversation = Wrapped<Conversation>("GhostTalk", out var so);
            // An empty mapping, so no speaker gets a camera of its own.
            Set(conversation, "speakerCameraArray", new SpeakerCameraMapping[0]);
            Set(conversation.GetComponent<Interaction>(), "disableAfterUse", false);   // stages may run it again
            // Activated after both fields are set so the conversation wakes with them in place.
            conversation.gameObject.SetActive(true);
            return so;
        }

        /// <summary>
        /// Choice 1 ("Stand your ground") leaves fled at 0 and choice 2 ("Run") sets fled to 1; a
        /// stage that names "fled" as its lose variable routes to onLose only in the second case.
        /// </summary>
        const string GhostInk = "VAR fled = 0\nThe ghost rises from the grave. # Ghost\n* [Stand your ground] I hold the candle high. # Hero\n* [Run] I run! # Hero\n  ~ fled = 1\n- -> END";

        /// <summary>
        /// lose and draw are names of ink variables, not values; null leaves the stage without that
        /// outcome. The ink text is wrapped in a TextAsset here, so tests pass raw story text.
        /// </summary>
        static StageSequenceSO NarrativeStage(string name, InteractionSO conversation, string ink, string lose = null, string draw = null)
        {
            var config = Asset<EncounterStageConfigDataNarrativeSO>(name + "Config");
            config.data = new EncounterStageConfigDataNarrative
            {
                conversationSO = conversation, inkFile = new TextAsset(ink), loseInkVariable = lose, drawInkVariable = draw
            };
            return Stage(name, EncounterStageType.Narrative, config);
        }

        // ---- G1 encounter director ----

        [Fact]
        public void G1_DirectorStartsOnTouchRunsItsInteractionStagesAndEnds()
        {
            // Each step is a 0.5 s delay, and first's onWin chains to second.
            var first = InteractionStage("Approach", Delay("OpenGate", 0.5f, out var gate));
            var second = InteractionStage("Enter", Delay("LightCandles", 0.5f, out var candles));
            first.data.onWin = second;
            // StartOnTouch means the player entering the radius starts the encounter, with no
            // custom start.
            var director = Director(new EncounterDirectorData { sequenceHead = first }, InteractionTrigger.StartOnTouch, out var io);
            var ended = 0;
            director.OnInteractionEnded += i => ended++;

            // Any collider stands in for the player here; OnPlayerEntersRadius is called on it
            // directly.
            var player = new GameObject("Player").AddComponent<BoxCollider>();
            io.OnPlayerEntersRadius(player);

            Assert.True(Running(director));
            // A running encounter puts the GUI into MiniGame.
            Assert.Equal(EGuiViewState.MiniGame, GuiViewController.Instance.CurrentState);
            Assert.True(Running((IInteraction)gate));
            // Only the head stage runs at first; the second starts once the first wins.
            Assert.False(Running((IInteraction)candles));
            // 0.7 s is past the gate's 0.5 s, so the first stage has ended and the chained stage
            // is running.
            EngineLoop.Run(0.7f);
            Assert.True(Running((IInteraction)candles));
            // Another 0.7 s, about 1.4 s in total, is past the candles' 0.5 s as well; with no
            // further link the encounter ends, fires OnInteractionEnded once and goes back to
            // InGame.
            EngineLoop.Run(0.7f);
            Assert.False(Running(director));
            Assert.Equal(1, ended);
            Assert.Equal(EGuiViewState.InGame, GuiViewController.Instance.CurrentState);
            Assert.Contains(EngineLoop.Log, l => l.Contains("Encounter 'CryptDirector' has ended"));
            AssertClean();
        }

        [Fact]
        public void G1_StopEncounterTriggerableTerminatesTheRunningEncounterWhichCanStartAgain()
        {
            // A 2 s delay, so the stage is still running when the stop fires at 0.5 s.
            var first = InteractionStage("Approach", Delay("OpenGate", 2f, out var gate));
            var director = Director(new EncounterDirectorData { sequenceHead = first }, InteractionTrigger.CustomStart, out _);
            // Built inactive so the director's data asset and the end flag are in place before the
            // triggerable wakes.
            var stopper = Inactive("StopCryptEncounter").AddComponent<StopEncounterTriggerable>();
            Set(stopper, "EncounterDirectorSO", director.DataSO);
            // With this flag set, stopping also ends the director's interaction, which is why
            // ended reaches 1 at the stop.
            Set(stopper, "fireOnEncounterEndInteraction", true);
            stopper.gameObject.SetActive(true);
            var ended = 0;
            director.OnInteractionEnded += i => ended++;

            // OnCustomStart returns true when it starts the encounter; the same check later shows
            // a stopped director can start again.
            Assert.True(((IInteraction)director).OnCustomStart());
            EngineLoop.Run(0.5f);
            // OnTrigger returns true when it handles the stop.
            Assert.True(((ITriggerable)stopper).OnTrigger());

            Assert.False(Running(director));
            Assert.False(Running((IInteraction)gate));
            Assert.Equal(1, ended);
            Assert.Equal(EGuiViewState.InGame, GuiViewController.Instance.CurrentState);
            EngineLoop.Run(2f);                                                  // the stopped stage reports nothing later
            Assert.True(((IInteraction)director).OnCustomStart());               // and a new run starts from the head
            Assert.True(Running((IInteraction)gate));
            // The new run's gate takes 2 s, so a 3 s limit covers it; ended then counts one end
            // per run.
            Assert.True(EngineLoop.RunUntil(() => !Running(director), 3));
            Assert.Equal(2, ended);
            AssertClean();
        }

        [Theory]
        [InlineData(KeyCode.Alpha1, "SpareHer")]   // "truce" is the draw variable: the encounter's intermediate end, with its secondary
        [InlineData(KeyCode.Alpha2, "Banished")]   // "fled" gives RoundLose, which the stage overrides to the failure end
        public void G1_EndResultsFollowTheEncounterTableAndTheStageOverrides(KeyCode choice, string end)
        {
            // Alpha1 sets truce (the draw variable) and Alpha2 sets fled (the lose variable); both
            // paths leave the other variable at 0.
            const string ink = "VAR fled = 0\nVAR truce = 0\nThe witch lowers her wand. # Witch\n* [Offer peace] Peace, then. # Hero\n  ~ truce = 1\n* [Run] I run! # Hero\n  ~ fled = 1\n- -> END";
            var talk = NarrativeStage("Parley", ConversationInScene(out _), ink, lose: "fled", draw: "truce");
            // Maps a RoundLose result to EncounterEnd_Failure, so the choice to run ends the
            // encounter through the director's onEndFailure stage rather than through the stage's
            // own onLose, which is unset.
            talk.data.resultOverrides = new[] { new StageResultOverride { baseResult = eEncounterStageResult.RoundLose, overrideResult = eEncounterStageResult.EncounterEnd_Failure } };
            var ran = new List<string>();
            // Builds an ending stage and records its name in ran when its interaction starts, so
            // ran lists the endings in the order they began.
            StageSequenceSO Ending(string name, float seconds)
            {
                var so = Delay(name, seconds, out var interaction);
                ((IInteraction)interaction).OnInteractionStarted += i => ran.Add(name);
                return InteractionStage(name, so);
            }
            // The director's end table: an intermediate win with one secondary, a failure end and
            // a best win end. Crowned never appears in ran, which shows that neither choice
            // selects the best end.
            var director = Director(new EncounterDirectorData
            {
                sequenceHead = talk, onEndWinIntermediate = Ending("SpareHer", 2f), onEndWinIntermediateSecondaries = new[] { Ending("Bells", 0.5f) },
                onEndFailure = Ending("Banished", 2f), onEndWinBest = Ending("Crowned", 2f),
            }, InteractionTrigger.CustomStart, out _);

            // CustomStart lets the test start the encounter itself, with no player touch.
            Assert.True(((IInteraction)director).OnCustomStart());
            // One second for the conversation to reach its choices before a key is pressed.
            EngineLoop.Run(1f);
            EngineLoop.PressKey(choice);
            // Up to 8 s for the talk to finish and the first ending to start.
            Assert.True(EngineLoop.RunUntil(() => ran.Count > 0, 8));
            // The longest ending lasts 2 s (the intermediate end, with its 0.5 s secondary), so 5
            // s covers the rest.
            Assert.True(EngineLoop.RunUntil(() => !Running(director), 5));

            // For the draw the primary is expected before its secondary; the failure end runs
            // alone.
            Assert.Equal(end == "SpareHer" ? new[] { "SpareHer", "Bells" } : new[] { end }, ran);
            AssertClean();
        }

        // ---- G2 narrative and interaction stages ----

        [Theory]
        [InlineData(KeyCode.Alpha1, false)]
        [InlineData(KeyCode.Alpha2, true)]
        public void G2_NarrativeStageTalksThenTheInkChoiceRoutesTheEncounter(KeyCode choice, bool flees)
        {
            // Only a lose variable is given, so choice 1 is not a loss and the stage has no onWin
            // to follow.
            var talk = NarrativeStage("Ghost", ConversationInScene(out var conversation), GhostInk, lose: "fled");
            // A 30 s delay keeps the chase running well past the checks below.
            var chase = InteractionStage("Chase", Delay("GhostChases", 30f, out var chaseInteraction));
            talk.data.onLose = chase;
            var director = Director(new EncounterDirectorData { sequenceHead = talk }, InteractionTrigger.CustomStart, out _);

            Assert.True(((IInteraction)director).OnCustomStart());
            // One second for the conversation to start and show its choices.
            EngineLoop.Run(1f);
            Assert.True(((IInteraction)conversation).Running);
            EngineLoop.PressKey(choice);
            // Eight seconds for the talk to end and the stage to follow its result.
            EngineLoop.Run(8f);

            Assert.False(((IInteraction)conversation).Running);
            // On choice 1 the stage ends with no next stage and the encounter ends; on choice 2
            // the chase starts and keeps the director running.
            Assert.Equal(flees, Running((IInteraction)chaseInteraction));
            Assert.Equal(flees, Running(director));
            AssertClean();
        }

        // ---- G3 combat ----

        /// <summary>
        /// Plays Unity's animator controller for a fighter: a trigger enters its state (and is used up), a timed
        /// state moves on to the next, and an attack clip calls its animation events (ShowHUD at the start, the
        /// "TakeHit" and "FallOver" cues at the end).
        /// </summary>
        public sealed class FighterAnimator : MonoBehaviour
        {
            /// <summary>
            /// States in the order they were entered, which the combat tests read to see how the
            /// fight went.
            /// </summary>
            public readonly List<string> Played = new List<string>();
            /// <summary>
            /// The value sent with ShowHUD each time an attack state is entered.
            /// </summary>
            public float promptSeconds = 1f;
            /// <summary>
            /// next is the state queued to follow the current one and left is the time remaining
            /// before it starts; next is null while a state holds.
            /// </summary>
            string next; float left;
            /// <summary>
            /// Each row maps a trigger parameter to a state, how long that state lasts and the
            /// state after it; 0 with a null next means the state holds. For example
            /// Trigger_FatalBlow plays FatalBlow for 0.3 s, then Dead.
            /// </summary>
            static readonly (string trigger, string state, float seconds, string next)[] Graph =
            {
                ("Trigger_Reset", "Idle", 0, null), ("Trigger_Attack1", "Attack1", 1.5f, "Idle"), ("Trigger_Attack2", "Attack2", 1.5f, "Idle"),
                ("Trigger_AttackFinal", "AttackFinal", 1.5f, "Idle"), ("Trigger_TakeHit", "TakeHit", 0.3f, "Idle"),
                ("Trigger_OpponentDodged", "Dodged", 0.3f, "Idle"), ("Trigger_FatalBlow", "FatalBlow", 0.3f, "Dead"),
                ("Trigger_Dead", "Dead", 0, null), ("Trigger_Happy", "Happy", 0, null),
            };

            /// <summary>
            /// Runs in LateUpdate, so triggers set by other components during this frame's Update
            /// are seen in the same frame.
            /// </summary>
            void LateUpdate()
            {
                var animator = GetComponent<Animator>();
                foreach (var (trigger, state, seconds, then) in Graph)
                {
                    // Triggers are read as bools and cleared once handled, so each one enters its
                    // state once; if several are set in one frame, all are entered in table order
                    // and the last decides next and left.
                    if (!animator.GetBool(trigger)) continue;
                    animator.SetBool(trigger, false);
                    Enter(animator, state, seconds, then);
                }
                // left only counts down while a next state is queued, because of the
                // short-circuit.
                if (next != null && (left -= Time.deltaTime) <= 0)
                {
                    // When the state that ran out began with "Attack", the end-of-clip cues go out
                    // before the follow-on state; e.g. Attack1 sends ShowHUD at entry and, 1.5 s
                    // later, TakeHit and FallOver, then Idle. SendMessage requires a receiver by
                    // default, so Unity logs an error if no component handles a cue.
                    if (Played[Played.Count - 1].StartsWith("Attack")) { SendMessage("CueReply", "TakeHit"); SendMessage("CueReply", "FallOver"); }
                    // The follow-on state is entered with no timer, so it holds until the next
                    // trigger.
                    Enter(animator, next, 0, null);
                }
            }

            void Enter(Animator animator, string state, float seconds, string then)
            {
                // Plays the state on layer 0.
                animator.Play(state, 0);
                Played.Add(state);
                next = then; left = seconds;
                if (state.StartsWith("Attack")) SendMessage("ShowHUD", promptSeconds);
            }
        }

        /// <summary>A character the actor list knows, with its rig (animator and paired animation).</summary>
        static FighterAnimator Fighter(string name, out EntitySO entity)
        {
            // Components are added while the object is inactive, so their Awake runs on SetActive
            // with all of them present.
            entity = Asset<EntitySO>(name);
            var go = Inactive(name);
            go.AddComponent<Entity>().so = entity;
            go.AddComponent<Character>();
            go.AddComponent<Animator>();
            go.AddComponent<PairedAnim>();
            var player = go.AddComponent<FighterAnimator>();
            go.SetActive(true);
            // Links the asset to the live Entity, then adds it to the actor list.
            entity.FixupWithExistingInstance(go.GetComponent<Entity>());
            ActorList.Instance.AddEntity(entity);
            return player;
        }

        static RectTransform Rect(string name, Transform parent, Vector2 size, bool stretch = false)
        {
            // Created with a RectTransform from the start, so the cast below holds.
            var go = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            // worldPositionStays is false, so the rect keeps its local layout under the new
            // parent.
            rect.SetParent(parent, false);
            // Stretched anchors span the parent, so sizeDelta adds to the parent's size; zero
            // makes it exactly the parent's size. With the default centred anchors, sizeDelta is
            // the absolute size.
            if (stretch) { rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; }
            rect.sizeDelta = size;
            return rect;
        }

        /// <summary>
        /// The HUD's timing bar, 400 wide: a dodge bar a quarter of it and, inside that, a strike bar 0.3 of the
        /// dodge bar, both centred; so the strike zone is the middle 7.5% and the dodge zone the middle 25%.
        /// </summary>
        static CombatPromptActiveReload TimingBar(out Image strikeImage, out Transform reticule)
        {
            // The canvas stays inactive until the bar and its reticule are wired, so their wake
            // code finds every field set.
            var canvas = Inactive("CombatCanvas");
            canvas.AddComponent<Canvas>();
            // 400 by 40 with centred anchors, so reticule local x runs from -200 at the bar's left
            // end to 200 at its right end.
            var prompt = Rect("ActiveReload", canvas.transform, new Vector2(400, 40));
            // The active area, dodge and strike rects all start at their parent's full size; the
            // lengths set below decide their fractions.
            var area = Rect("ActiveArea", prompt, Vector2.zero, true);
            var dodge = Rect("Dodge", area, Vector2.zero, true);
            var strike = Rect("Strike", dodge, Vector2.zero, true);
            dodge.gameObject.AddComponent<Image>();
            strikeImage = strike.gameObject.AddComponent<Image>();
            var bar = prompt.gameObject.AddComponent<CombatPromptActiveReload>();
            // The reticule is a 10 px wide child of the prompt; ClickBarAt reads its local x.
            var ret = Rect("Reticule", prompt, new Vector2(10, 40));
            ret.gameObject.AddComponent<Animator>();
            var reticuleComp = ret.gameObject.AddComponent<CombatPromptActiveReloadReticule>();
            // An empty parts list, so the reticule has no parts of its own to drive.
            Set(reticuleComp, "parts", new List<CombatPromptActiveReloadReticule.ActiveReloadReticulePart>());
            Set(bar, "backBar", new CombatPromptActiveReload.ActiveReloadBarPart { rect = area, length = 1f });
            // The dodge zone is 0.25 of 400 = 100 px, local x -50 to 50.
            Set(bar, "dodgeBar", new CombatPromptActiveReload.ActiveReloadBarPart { rect = dodge, length = 0.25f });
            // The strike zone is 0.3 of the dodge zone: 30 px, local x -15 to 15.
            Set(bar, "strikeBar", new CombatPromptActiveReload.ActiveReloadBarPart { rect = strike, length = 0.3f });
            Set(bar, "reticule", reticuleComp);
            Set(bar, "promptRect", prompt);
            canvas.SetActive(true);
            reticule = ret;
            return bar;
        }

        static TriggerAKEventData Music(string phase)
        {
            // Each phase's handler sets state group FightMusic to the phase name; the combat tests
            // read AkSoundEngine.States["FightMusic"] to see which phase or outcome was last
            // applied.
            var handler = new GameObject("Music" + phase).AddComponent<AkState>();
            handler.stateGroup = "FightMusic"; handler.state = phase;
            return new TriggerAKEventData { newEvent = handler };
        }

        /// <summary>
        /// dodgesToDraw defaults to -1 and is passed through unchanged; the draw test passes 1. The
        /// prompt type defaults to the timing bar.
        /// </summary>
        static StageSequenceSO CombatStage(string name, EntitySO hero, EntitySO antagonist, int heroHealth, int antagonistHealth, int dodgesToDraw = -1,
            ePromptType prompt = ePromptType.ActiveReload)
        {
            var config = Asset<EncounterStageConfigDataCombatSO>(name + "Config");
            config.data = new EncounterStageConfigDataCombat
            {
                heroESO = hero, antagonistESO = antagonist, heroStartHealth = heroHealth, antagonistStartHealth = antagonistHealth,
                dodgesRemainingUntilDrawGame = dodgesToDraw, combatStage1AKEvent = Music("Stage1"), combatStage2AKEvent = Music("Stage2"),
                combatStage3AKEvent = Music("Stage3"), combatStageWinAKEvent = Music("Win"), combatStageLoseAKEvent = Music("Lose"),
                combatStageDrawAKEvent = Music("Draw"), promptType = prompt,
            };
            return Stage(name, EncounterStageType.Combat, config);
        }

        /// <summary>Waits for the timing bar to show, then clicks when the reticule reaches the given point of it (0..1).</summary>
        static void ClickBarAt(Image strikeImage, Transform reticule, float at)
        {
            // The enabled strike image marks the bar as shown; the wait allows up to 5 s.
            Assert.True(EngineLoop.RunUntil(() => strikeImage.enabled, 5));
            // Converts the fraction to local x on the 400 px bar, with 3 px of slack for the
            // reticule's per-frame step; 0.5 waits for x at least -3 (the strike zone), and 0.40
            // for x at least -43, inside the dodge zone but outside the strike zone.
            Assert.True(EngineLoop.RunUntil(() => reticule.localPosition.x >= -200 + 400 * at - 3, 2));
            EngineLoop.PressMouseButton(0);
            // One frame lets the bar read the click.
            EngineLoop.Step(1 / 60f);
            // The bar hides within 1 s once the click is handled.
            Assert.True(EngineLoop.RunUntil(() => !strikeImage.enabled, 1));
        }

        [Fact]
        public void G3_FightIsWonByStrikingOnTheTimingBarThroughItsHealthPhases()
        {
            Scene();
            // The combat stage runs with a camera director present in the scene.
            new GameObject("Cameras").AddComponent<CameraDirector>();
            var hero = Fighter("Lucy", out var heroSO);
            var witch = Fighter("Witch", out var witchSO);
            TimingBar(out var strike, out var reticule);
            var fight = CombatStage("Duel", heroSO, witchSO, heroHealth: 3, antagonistHealth: 3);
            var director = Director(new EncounterDirectorData { sequenceHead = fight }, InteractionTrigger.CustomStart, out _);
            int fightWon = -1;

            Assert.True(((IInteraction)director).OnCustomStart());
            // The first entry is read straight after the start, before any click.
            var phases = new List<string> { AkSoundEngine.States["FightMusic"] };
            for (int round = 0; round < 3; round++)
            {
                // 0.5 is the bar's centre, inside the strike zone, so each round is a hit.
                ClickBarAt(strike, reticule, 0.5f);
                // 0.1 s for the music state to follow the health change before it is read.
                EngineLoop.Run(0.1f);
                phases.Add(AkSoundEngine.States["FightMusic"]);
            }
            Assert.True(EngineLoop.RunUntil(() => !Running(director), 5));

            Assert.Equal(new[] { "Stage2", "Stage3", "Stage3", "Win" }, phases);    // antagonist health 3, 2, 1, 0
            // The witch's last attack state is AttackFinal, then FatalBlow and finally Dead.
            Assert.Equal("AttackFinal", witch.Played.Last(s => s.StartsWith("Attack")));
            Assert.Contains("FatalBlow", witch.Played);
            Assert.Equal("Dead", witch.Played.Last());
            // One hit-success event per round, three in all.
            Assert.Equal(3, AkSoundEngine.PostedEvents.Count(e => e == AkEventId.PLAY_COMBAT_BAR_HIT_SUCESS));
            // -1 is a value the stage never writes, so the value 1 read back shows the blackboard
            // was written. GetBlackboardValue returns true when the key exists.
            Assert.True(director.GetBlackboardValue("FightWon", ref fightWon));
            Assert.Equal(1, fightWon);
            AssertClean();
        }

        [Theory]
        [InlineData(false, 0.40f, "Truce")]      // a click in the dodge zone uses up the last dodge: a draw
        [InlineData(true, -1f, "CarriedOff")]    // no click: the bar times out, the hero is hit and falls
        public void G3_MissOrLastDodgeEndsTheFightLostOrDrawnAndTheDirectorFollowsIt(bool lose, float clickAt, string next)
        {
            Scene();
            new GameObject("Cameras").AddComponent<CameraDirector>();
            var hero = Fighter("Lucy", out var heroSO);
            Fighter("Witch", out var witchSO);
            TimingBar(out var strike, out var reticule);
            // Hero health 1 means one failed round loses the fight; with dodgesToDraw 1, one dodge
            // ends it drawn.
            var fight = CombatStage("Duel", heroSO, witchSO, heroHealth: 1, antagonistHealth: 3, dodgesToDraw: 1);
            var ran = new List<string>();
            // 30 s delays keep the follow-on stages running until the checks below.
            fight.data.onLose = InteractionStage("CarriedOff", Delay("CarriedOff", 30f, out var carried));
            fight.data.onDraw = InteractionStage("Truce", Delay("Truce", 30f, out var truce));
            ((IInteraction)carried).OnInteractionStarted += i => ran.Add("CarriedOff");
            ((IInteraction)truce).OnInteractionStarted += i => ran.Add("Truce");
            var director = Director(new EncounterDirectorData { sequenceHead = fight }, InteractionTrigger.CustomStart, out _);
            int fightWon = -1;

            Assert.True(((IInteraction)director).OnCustomStart());
            // In the losing case the test only waits for the bar to show and never clicks, so the
            // bar times out.
            if (lose) Assert.True(EngineLoop.RunUntil(() => strike.enabled, 5));
            else ClickBarAt(strike, reticule, clickAt);
            // Up to 6 s for the fight to end and a follow-on stage to start.
            Assert.True(EngineLoop.RunUntil(() => ran.Count > 0, 6));

            // Exactly one follow-on stage starts.
            Assert.Equal(new[] { next }, ran);
            Assert.Equal(lose ? "Lose" : "Draw", AkSoundEngine.States["FightMusic"]);
            // The hero is left in Dead only after a loss.
            Assert.Equal(lose, hero.Played.Last() == "Dead");
            Assert.Contains(lose ? AkEventId.PLAY_COMBAT_BAR_HIT_FAIL : AkEventId.PLAY_COMBAT_BAR_HIT_DODGE, AkSoundEngine.PostedEvents);
            Assert.True(director.GetBlackboardValue("FightWon", ref fightWon));
            // A draw and a loss both leave FightWon at 0.
            Assert.Equal(0, fightWon);
            AssertClean();
        }

        [Fact]
        public void G3_AQuickTimePromptLeftUnclickedHitsTheHeroAndTheFightIsLost()
        {
            Scene();
            new GameObject("Cameras").AddComponent<CameraDirector>();
            var hero = Fighter("Lucy", out var heroSO);
            Fighter("Witch", out var witchSO);
            new GameObject("testSpot");                                      // the point the strike prompt tracks
            // One prompt object per eCombatPromptType value, each with an empty parts list; Set
            // hands back its target, so the two calls chain on the same component.
            foreach (eCombatPromptType type in Enum.GetValues(typeof(eCombatPromptType)))
            {
                var prompt = Inactive("Prompt" + type);
                Set(Set(prompt.AddComponent<CombatPrompt>(), "combatPromptType", type), "parts", new List<CombatPrompt.CombatPromptPart>());
                prompt.SetActive(true);
            }
            // The same one-health fight as above, with a quick-time prompt instead of the timing
            // bar.
            var fight = CombatStage("Duel", heroSO, witchSO, heroHealth: 1, antagonistHealth: 3, prompt: ePromptType.QTE);
            var ran = new List<string>();
            fight.data.onLose = InteractionStage("CarriedOff", Delay("CarriedOff", 30f, out var carried));
            ((IInteraction)carried).OnInteractionStarted += i => ran.Add("CarriedOff");
            var director = Director(new EncounterDirectorData { sequenceHead = fight }, InteractionTrigger.CustomStart, out _);

            Assert.True(((IInteraction)director).OnCustomStart());
            // Nothing is clicked; up to 10 s for the prompt to time out, the hero to fall and the
            // lose stage to start.
            Assert.True(EngineLoop.RunUntil(() => ran.Count > 0, 10));

            Assert.Equal("Lose", AkSoundEngine.States["FightMusic"]);
            Assert.Equal("Dead", hero.Played.Last());
            AssertClean();
        }

        // ---- G4 tarot reading ----

        static MarkerSO Marker(string name, Vector3 position, float yaw = 0)
        {
            var m = Asset<MarkerSO>(name);
            m.position = position;
            // Rotation only around the Y axis; yaw defaults to 0.
            m.rotation = Quaternion.Euler(0, yaw, 0);
            return m;
        }

        static CardConfig Card(eTarotCard type, bool reversed, string comment)
        {
            // The asset is named after the card's enum value.
            var data = Asset<TarotCardDataSO>(type.ToString());
            Set(data, "cardType", type);
            Set(data, "reversed", reversed);
            Set(data, "cardFaceTexture", Filled(2, 2, Color.white));
            // A null comment gives a null inkFile, so that card has no conversation.
            return new CardConfig { cardDataSO = data, inkFile = comment == null ? null : new TextAsset(comment) };
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]     // a card with no comment of its own is placed without one
        public void G4_TarotReadingDealsPicksExaminesAndPlacesEachCard(bool starComment)
        {
            Scene();
            var cameras = Inactive("Cameras");                              // the scene's camera director, its main camera and the table camera
            cameras.AddComponent<CameraDirector>();
            var main = Inactive("MainCam", cameras.transform);
            // Tagged MainCamera so Camera.main returns it.
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            Set(main.AddComponent<CameraSettings>(), "data", new CameraData());
            main.SetActive(true);
            var camSO = Asset<CameraSettingsSO>("TarotTable");
            var cam = Inactive("TarotCam", cameras.transform);
            cam.AddComponent<Camera>();
            // The table camera carries the stage's CameraSettingsSO, which is also set as
            // config.stageCamera below.
            Set(cam.AddComponent<CameraSettings>(), "data", new CameraData { Settings = camSO });
            cam.AddComponent<Lerper>();
            cameras.SetActive(true);
            // Half a second lets the camera setup settle before the reading starts.
            EngineLoop.Run(0.5f);
            var template = Inactive("TarotCardTemplate");                 // the card prefab
            template.AddComponent<TarotCard>();
            template.AddComponent<Lerper>();
            template.AddComponent<BoxCollider>();
            var face = new GameObject("Face").AddComponent<MeshRenderer>();
            // The face renderer's first material is the one whose texture scale the test reads at
            // the end.
            face.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "CardFace" } };
            face.transform.SetParent(template.transform, false);
            // Placed 100 units down, out of view of both cameras.
            template.transform.position = new Vector3(0, -100, 0);
            template.SetActive(true);
            var config = Asset<EncounterStageConfigDataTarotSO>("ReadingConfig");
            config.stageCamera = camSO;
            // Two board markers, one per card in cardDrawOrder.
            var board = new[] { Marker("Board1", new Vector3(-1, 0, 2)), Marker("Board2", new Vector3(1, 0, 2)) };
            config.data = new EncounterStageConfigDataTarot
            {
                deckCamMarker = Marker("DeckView", new Vector3(0, 2, -1)), boardCamMarker = Marker("BoardView", new Vector3(0, 3, 1)),
                conversationSO = ConversationInScene(out var conversation), cardDeckSize = 5, tarotCardTemplate = template,
                cardDrawOrder = new[] { Card(eTarotCard.TarotCard_Death, false, "Death. A change comes. # Witch"),
                                        Card(eTarotCard.TarotCard_Star, true, starComment ? "The Star. Reversed. # Witch" : null) },
                examinationMarker = Marker("Examine", new Vector3(0, 1, 0)), tempDeckMarker = Marker("Deck", new Vector3(0, 0, 0)),
                boardPositionMarkers = board,
            };
            var director = Director(new EncounterDirectorData { sequenceHead = Stage("Reading", EncounterStageType.Tarot, config) },
                InteractionTrigger.CustomStart, out _);

            Assert.True(((IInteraction)director).OnCustomStart());
            // The dealt cards are children of the director.
            var deck = director.GetComponentsInChildren<TarotCard>().ToList();
            Assert.Equal(5, deck.Count);
            var comments = new List<string>();
            var placed = new List<TarotCard>();
            for (int pick = 0; pick < 2; pick++)
            {
                // Two seconds for the camera to reach the deck and the fan to open.
                EngineLoop.Run(2f);                                          // the camera moves to the deck, the fan opens
                // The clicked cards are deck[1] and deck[2], yet the faces placed follow
                // cardDrawOrder, Death first.
                var card = deck[pick + 1];
                EngineLoop.SetMousePosition(new Vector3(400, 300, 0));       // the player clicks the card; physics reports it under the mouse
                // The raycast hit is injected for one frame and cleared after it, so later frames
                // don't click the card again.
                EngineLoop.SetRaycastHit(new RaycastHit { collider = card.GetComponent<BoxCollider>() });
                EngineLoop.PressMouseButton(0);
                EngineLoop.Step(1 / 60f);
                EngineLoop.SetRaycastHit(null);
                // The star card is examined with a comment only when starComment is true.
                if (pick == 0 || starComment)
                {
                    // Subtitle returns "" when no active line has text, so any text means the
                    // comment is showing.
                    Assert.True(EngineLoop.RunUntil(() => Subtitle() != "", 3), "pick " + pick); // examined: the witch comments
                    comments.Add(Subtitle());
                    // The conversation has to finish before the next pick.
                    Assert.True(EngineLoop.RunUntil(() => !((IInteraction)conversation).Running, 10));
                }
                placed.Add(card);
            }
            Assert.True(EngineLoop.RunUntil(() => !Running(director), 5));

            // Each subtitle reads "speaker: line", with the speaker taken from the ink tag; only
            // the comments that exist are expected.
            Assert.Equal(new[] { "Witch: Death. A change comes.", "Witch: The Star. Reversed." }.Take(starComment ? 2 : 1), comments);
            Assert.Equal(new[] { eTarotCard.TarotCard_Death, eTarotCard.TarotCard_Star }, placed.Select(c => c.Face));
            // Cards go to the board markers in the order they were picked.
            Assert.Equal(board[0].position, placed[0].transform.position);
            Assert.Equal(board[1].position, placed[1].transform.position);
            // The reversed card's face texture is scaled (-1, -1), which turns the face upside
            // down.
            Assert.Equal(new Vector2(-1, -1), placed[1].GetComponentInChildren<Renderer>().materials[0].mainTextureScale);
            AssertClean();
        }

        // ---- G5 grave digging ----

        static Texture2D Filled(int w, int h, Color c)
        {
            // ARGB32 with no mipmaps; one colour repeated over all w*h pixels.
            var t = new Texture2D(w, h, TextureFormat.ARGB32, false);
            t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
            return t;
        }

        /// <summary>
        /// Joins the text of active SubtitleLine objects with spaces and skips empty lines; with
        /// none it gives "", which tests use to wait for a comment to show.
        /// </summary>
        static string Subtitle() => string.Join(" ", UnityEngine.Object.FindObjectsOfType<SubtitleLine>()
            .Where(l => l.gameObject.activeInHierarchy).Select(l => ((Text)Get(l, "_text")).text).Where(t => t != ""));

        [Fact]
        public void G5_BrushingThePlateRevealsTheNameAndEndsTheDig()
        {
            Scene();
            var dig = Wrapped<GraveDig>("Grave", out _);
            var tools = Inactive("Trowel");
            // The plate collider is the one the faked raycast hits report, so its mesh is left
            // empty.
            var plate = new GameObject("Plate").AddComponent<MeshCollider>();
            plate.sharedMesh = new Mesh();
            // StartOnUI: the dig starts from io.OnUISelect below.
            dig.startOn = InteractionTrigger.StartOnUI;
            dig.sceneCam = new GameObject("GraveCam").AddComponent<Camera>();
            dig.plateRenderTexture = new RenderTexture(64, 16, 0);
            // The plate starts out fully transparent.
            dig.plateInitialTexture = Filled(64, 16, new Color(0, 0, 0, 0));
            dig.renderTextures = new[] { new RenderTexture(64, 16, 0) };
            // One 4 by 4 white brush, with brushSize 4.
            dig.brushCollections = new[] { new BrushCollection { brushes = new[] { Filled(4, 4, Color.white) } } };
            dig.brushSize = 4;
            dig.digObjects = new[] { tools };
            dig.plateName = "ELSPETH";
            // 90 per cent of the plate must be uncovered before the dig ends.
            dig.percentageOfPlateToUncover = 90;
            dig.gameObject.SetActive(true);
            var io = dig.GetComponent<InteractableObject>();
            // Only OnAwake is called here; the dig starts through UI select.
            io.OnAwake();
            int ended = 0;
            dig.OnInteractionEnded += i => ended++;

            // OnUISelect returns true when the dig starts, and starting it shows the dig tools.
            Assert.True(io.OnUISelect(dig.GetComponent<Interaction>()));
            Assert.True(tools.activeSelf);
            // The player holds the button and brushes along the plate; Unity's physics reports the plate point under the mouse.
            EngineLoop.SetMouseButton(0, true);
            // Sweeps one row v of the plate from u = 0 to 1 in steps of 0.02, about 51 frames,
            // moving the mouse across x 100 to 700. It stops as soon as the dig has ended.
            void Brush(float v)
            {
                for (float u = 0; u <= 1f && ended == 0; u += 0.02f)
                {
                    EngineLoop.SetMousePosition(new Vector3(100 + 600 * u, 300 + 100 * v, 0));
                    EngineLoop.SetRaycastHit(new RaycastHit { collider = plate, textureCoord = new Vector2(u, v) });
                    EngineLoop.Step(1 / 60f);
                }
            }
            // A single pass at v = 0.25 is expected to show some of the 7 letters, between 2 and
            // 5, without ending the dig.
            Brush(0.25f);
            var half = Subtitle();
            Assert.InRange(half.Count(char.IsLetter), 2, 5);
            Assert.Equal(0, ended);
            // A second pass at v = 0.75 is expected to reach the 90 per cent and end the dig.
            Brush(0.75f);
            EngineLoop.SetMouseButton(0, false);

            Assert.Equal(1, ended);
            Assert.Equal("ELSPETH", Subtitle());
            // Ending the dig hides the tools again and stops the interaction.
            Assert.False(tools.activeSelf);
            Assert.False(((IInteraction)dig).Running);
            AssertClean();
        }

        // ---- G6 animator state behaviours ----

        /// <summary>A state machine behaviour as the animator makes it: serialized fields set, then woken.</summary>
        static T Behaviour<T>(params (string field, object value)[] fields) where T : StateMachineBehaviour
        {
            // The nonPublic flag of true lets Activator use a non-public parameterless
            // constructor.
            var b = (T)Activator.CreateInstance(typeof(T), true);
            foreach (var (field, value) in fields) Set(b, field, value);
            // Calls a non-public instance Awake, as Unity would, after the fields are set; ?.
            // skips the call when the type has none. A public Awake isn't found with these flags.
            typeof(T).GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.Invoke(b, null);
            return b;
        }

        [Fact]
        public void G6_StateBehavioursSetTheirParametersAndCrossFade()
        {
            var animator = new GameObject("Witch").AddComponent<Animator>();

            // stateMachineIndex 1 is written to the animator's currentSubState integer.
            Behaviour<CombatStateBehaviour>(("stateMachineIndex", 1)).OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            Assert.Equal(1, animator.GetInteger("currentSubState"));

            // A single variant with weight 1 makes the choice certain: variant 3.
            Behaviour<VariantStateBehaviour>(("param", "idleVariant"), ("variantWeights", new[] { new VariantWeight { variant = 3, weight = 1f } }))
                .OnStateMachineEnter(animator, 0);
            Assert.Equal(3, animator.GetInteger("idleVariant"));

            // A chance of 100 means the trigger is always set.
            Behaviour<TransitionChoiceStateBehaviour>(("transitions", new[] { new TransitionChance { transition = "Trigger_Taunt", chance = 100f } }))
                .OnStateMachineEnter(animator, 0);
            Assert.True(animator.GetBool("Trigger_Taunt"));

            // Maps the Walk time window 0.2 to 0.6 onto the Run time window 0.5 to 1.
            var window = new TransitionWindowStateBehaviour.TransitionWindowData
            {
                originWindowNormalizedTimeStart = 0.2f, originWindowNormalizedTimeEnd = 0.6f,
                targetWindowNormalizedTimeStart = 0.5f, targetWindowNormalizedTimeEnd = 1f, transitionStateName = "Run"
            };
            var move = Behaviour<TransitionWindowStateBehaviour>(("windows", new List<TransitionWindowStateBehaviour.TransitionWindowData> { window }));
            // Walk starts at normalized time 0.4, inside the origin window.
            animator.Play("Walk", 0, 0.4f);
            move.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            // The cross-fade needs the move bool as well as the time window.
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));      // "move" not yet set
            animator.SetBool("move", true);
            move.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            var state = animator.GetCurrentAnimatorStateInfo(0);
            Assert.True(state.IsName("Run"));
            Assert.InRange(state.normalizedTime, 0.74f, 0.76f);                         // 0.4 of 0.2..0.6 maps to 0.75 of 0.5..1
            // There is no Scene call in this test, so the counts are checked as absolute zeros,
            // not against a baseline.
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }
    }
}
