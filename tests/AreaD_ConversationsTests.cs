/*
 * Exercises conversations, story state, subtitles, Timeline and Slate cutscenes, timed events,
 * sound helpers, the dialogue box, lip sync and light ambiance, all inside a stepped engine loop.
 * Helpers build scene objects inactive, fill their fields by name through Set and Get, and
 * activate them last, so each component wakes with its setup already in place. Tests then advance
 * time with EngineLoop.Run, Step or RunUntil. They read results from the HUD, the animators and
 * the sound engine's recorded events, targets, states and switches. Most tests end by asserting
 * that the loop logged no exceptions or errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.savedata;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.PostProcessing;
using UnityEngine.PostProcessing.Utilities;
using UnityEngine.Timeline;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area D: conversations, story state, subtitles, timeline, cutscenes and sound.</summary>
    public class AreaD_ConversationsTests : EngineTest
    {
        /// <summary>An interaction asset as the editor saves it (empty lists, an id).</summary>
        static InteractionSO InteractionAsset(string name)
        {
            // Asset creates the interaction asset by name; its lists and id are filled in before
            // any wrapper receives it.
            var so = Asset<InteractionSO>(name);
            // Each of the four named fields gets its own empty array, so the interaction starts
            // with no prerequisites, termination requisites, aggregates or inhibitors.
            foreach (var f in new[] { "_preRequisites", "_terminationRequisites", "_aggregates", "_inhibitors" }) Set(so, f, new InteractionSO[0]);
            // The id is assigned once per asset; tests later hand the same asset to
            // InteractionHelpers.TryCustomStart to start its interaction.
            so.InitGuid();
            return so;
        }

        /// <summary>A scene's interaction root: its InteractionManager is set up when the scene's beacon reports it loaded.</summary>
        static Transform InteractionRoot()
        {
            // Both components are added while the object is inactive, and it is activated only
            // afterward, so the manager and the beacon wake in the same activation.
            var root = Inactive("Interactions");
            root.AddComponent<InteractionManager>();
            root.AddComponent<SceneLoadBeacon>();
            root.SetActive(true);
            return root.transform;
        }

        /// <summary>An interactable object holding the interaction component T, wrapped with its asset.</summary>
        static T Interactive<T>(Transform root, string name, InteractionSO so, Action<T> setup = null) where T : MonoBehaviour
        {
            // The object stays inactive while T is added, set up and linked to its wrapper, so
            // every component wakes with its fields already set.
            var go = Inactive(name, root);
            go.AddComponent<InteractableObject>();
            var component = go.AddComponent<T>();
            // setup is optional; a null callback is skipped.
            setup?.Invoke(component);
            // The wrapper holds both the component and the asset; tests reach the asset again
            // through interaction.Wrapper.InteractionSo.
            var wrapper = go.AddComponent<Interaction>();
            wrapper.interaction = component;
            wrapper.InteractionSo = so;
            go.SetActive(true);
            return component;
        }

        /// <summary>A scene's camera director with its cameras.</summary>
        static CameraDirector CameraDirectorInScene(params string[] cameras)
        {
            var go = Inactive("CameraDirector");
            // With no names given, a single camera named Main is made; each camera is a child of
            // the director's object.
            foreach (var name in cameras.Length > 0 ? cameras : new[] { "Main" })
                new GameObject(name).AddComponent<Camera>().transform.SetParent(go.transform, false);
            // The director is added only after its camera children exist, and it wakes through the
            // activation on the next line.
            var director = go.AddComponent<CameraDirector>();
            go.SetActive(true);
            return director;
        }

        /// <summary>A bell: triggering it sets the Wwise state Music to Bell (an empty handler slot is skipped).</summary>
        static AkTriggerable Bell()
        {
            var go = Inactive("Bell");
            var state = go.AddComponent<AkState>();
            state.stateGroup = "Music"; state.state = "Bell";
            // D1 reaches this bell through a tag mapping, D4 through an exposed reference and D7
            // through its ITriggerable components; each expects the Music state to read Bell
            // afterward.
            var bell = Set(go.AddComponent<AkTriggerable>(), "akEventHandlers", new List<AkUnityEventHandler> { null, state });
            go.SetActive(true);
            return bell;
        }

        // ---- D1 conversation ----

        const string MoonStory = @"
Good evening. # Ana # Play_Ana_01
Evening. # c:Bo # e:Play_Bo_01 # g:2
What brings you here? # Ana # Play_Ana_02
* [The moon.] -> moon
* [The witch.] -> witch
== moon ==
It is full tonight. # Bo # Play_Bo_02
-> END
== witch ==
She is gone. # Bo # Play_Bo_03
-> END
";

        /// <summary>A conversation on an interactable object; speakers Ana and Bo stand by with their animators.</summary>
        static Conversation ConversationInScene(string ink, Action<Conversation> setup = null)
        {
            // Each call builds a fresh interaction root, so every conversation gets its own
            // manager and beacon.
            var root = InteractionRoot();
            // Only character and speaker are filled in; the Animator is where tests read talking,
            // gesture, variant and face parameters.
            SpeakerCameraMapping Speaker(string name)
            {
                var go = new GameObject(name);
                go.AddComponent<Animator>();
                return new SpeakerCameraMapping { character = name, speaker = go };
            }
            // Ana and Bo are mapped even for scripts that name only one of them; D9 replaces the
            // whole array through setup.
            var mappings = new[] { Speaker("Ana"), Speaker("Bo") };
            return Interactive<Conversation>(root, "Talk", InteractionAsset("Talk"), c =>
            {
                // The ink source goes in as a TextAsset, and the triggerable and camera-override
                // arrays start empty; setup runs last so it can replace any of these, as the bell
                // test does.
                Set(c, "ink", new TextAsset(ink));
                Set(c, "speakerCameraArray", mappings);
                Set(c, "triggerableArray", new TriggerableMapping[0]);
                Set(c, "cameraOverrideArray", new CameraMapping[0]);
                setup?.Invoke(c);
            });
        }

        /// <summary>
        /// Finds the speaker object mapped to a character name; First throws if the name is not
        /// mapped.
        /// </summary>
        static GameObject Speaker(Conversation c, string name) =>
            ((SpeakerCameraMapping[])Get(c, "speakerCameraArray")).First(m => m.character == name).speaker;

        /// <summary>
        /// Reads the HUD singleton's hudUI field on every access.
        /// </summary>
        static HudUI HudUi => (HudUI)Get(HUD.Instance, "hudUI");

        /// <summary>The subtitle lines the HUD shows now (none while the subtitles are hidden).</summary>
        static string[] SubtitleLines()
        {
            var controller = (SubtitleController)Get(HUD.Instance, "_subtitleController");
            // Subtitles count as shown only while their container is active in the hierarchy, so
            // hidden subtitles read as no lines even if the line texts are still set.
            if (!((GameObject)Get(controller, "_subtitlesContainerGO")).activeInHierarchy) return new string[0];
            // Empty line texts are dropped, so a short subtitle yields one entry and a long one
            // yields one entry per filled line, as D3 expects.
            return controller.GetComponentsInChildren<SubtitleLine>().Select(l => ((Text)Get(l, "_text")).text).Where(t => t.Length > 0).ToArray();
        }

        /// <summary>
        /// Lines are joined with single spaces; no subtitle gives the empty string.
        /// </summary>
        static string Subtitle() => string.Join(" ", SubtitleLines());

        /// <summary>Runs the engine, noting each new subtitle shown (and when), until cond holds.</summary>
        static bool RunNoting(List<string> seen, Func<bool> cond, float max = 5f, List<float> times = null) => EngineLoop.RunUntil(() =>
        {
            // A subtitle is noted only when it is non-empty and differs from the last one noted,
            // so a line shown over many frames is noted once, with the time of its first frame;
            // two identical lines in a row would be noted as one.
            string text = Subtitle();
            if (text.Length > 0 && (seen.Count == 0 || seen.Last() != text)) { seen.Add(text); times?.Add(Time.time); }
            // cond is checked after the note, so the frame that satisfies it still has its
            // subtitle recorded; the tests assert the result to show that cond held within max
            // seconds.
            return cond();
        }, max);

        [Fact]
        public void D1_ConversationPlaysLinesOffersChoicesAndEnds()
        {
            var conversation = ConversationInScene(MoonStory);
            IInteraction interaction = conversation;
            bool ended = false;
            interaction.OnInteractionEnded += i => ended = true;
            EngineLoop.Run(0.2f);                                  // the scene is set up and launched

            // TryCustomStart finds the interaction by its asset and returns true here, meaning the
            // conversation started.
            Assert.True(InteractionHelpers.TryCustomStart(interaction.Wrapper.InteractionSo));
            var seen = new List<string>();
            // Runs until the choice panel opens; by then the three lines before the choices must
            // have been shown in order, each prefixed with its speaker's name.
            Assert.True(RunNoting(seen, () => HudUi.DialoguePanel.gameObject.activeInHierarchy));
            Assert.Equal(new[] { "Ana: Good evening.", "Bo: Evening.", "Ana: What brings you here?" }, seen);
            // Bo's line is tagged c:Bo and g:2, and Bo's animator then holds gesture 2, so the
            // gesture lands on the character named by c:.
            Assert.Equal(2, Speaker(conversation, "Bo").GetComponent<Animator>().GetInteger("gesture"));
            Assert.Equal("The moon.", HudUi.DialogueChoiceOneText.text);
            Assert.Equal("The witch.", HudUi.DialogueChoiceTwoText.text);
            // Only two choices exist, so the third button stays inactive.
            Assert.False(HudUi.DialogueChoiceThreeButton.gameObject.activeSelf);

            // The first choice leads to the moon knot, so only Bo's moon line follows.
            Click(HudUi.DialogueChoiceOneButton.gameObject);
            Assert.True(RunNoting(seen, () => ended));
            Assert.Equal("Bo: It is full tonight.", seen.Last());
            Assert.Equal(1, interaction.Wrapper.TimesCompleted);             // the interaction counts as done
            // Voices are filtered by the Play_ prefix, ignoring case. The click posts the
            // branching-select event between Ana's last line and Bo's answer, and the witch
            // branch's Play_Bo_03 never posts.
            var voices = AkSoundEngine.PostedEvents.Where(e => e.StartsWith("Play_", StringComparison.OrdinalIgnoreCase)).ToArray();
            Assert.Equal(new[] { "Play_Ana_01", "Play_Bo_01", "Play_Ana_02", AkEventId.PLAY_BRANCHING_OPTION_SELECT, "Play_Bo_02" }, voices);
            // PostedEventTargets runs parallel to PostedEvents, so the index of Ana's first event
            // finds the object it was posted on, which is her speaker object.
            Assert.Same(Speaker(conversation, "Ana"), AkSoundEngine.PostedEventTargets[AkSoundEngine.PostedEvents.ToList().IndexOf("Play_Ana_01")]);
            // After the end the choice panel is closed and no subtitle remains.
            Assert.False(HudUi.DialoguePanel.gameObject.activeInHierarchy);
            Assert.Equal("", Subtitle());
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void D1_NextLineFollowsTheVoiceEndItsDelayOrTheTextTimer()
        {
            // The first line is tagged nowwise, the second has no speaker and the third carries
            // d:1. The narration line is expected never to appear as a subtitle, and nowwise must
            // never be posted as an event.
            var conversation = ConversationInScene(@"
Listen. # Ana # nowwise
The wind howls outside.
Hush! # Bo # Play_Bo_01 # d:1
Go on. # Ana # Play_Ana_01
");
            bool ended = false;
            ((IInteraction)conversation).OnInteractionEnded += i => ended = true;
            EngineLoop.Run(0.2f);
            // StartConversation is called directly instead of going through the interaction's
            // custom start.
            conversation.StartConversation();
            var seen = new List<string>(); var times = new List<float>();
            // Six seconds leave room for the reading time, Bo's voice with its delay, and Ana's
            // last line.
            Assert.True(RunNoting(seen, () => ended, 6f, times));
            Assert.Equal(new[] { "Ana: Listen.", "Bo: Hush!", "Ana: Go on." }, seen);
            Assert.InRange(times[1] - times[0], 0.5f, 0.7f);      // "Listen." read for 0.55 s, no voice
            Assert.InRange(times[2] - times[1], 1f, 1.15f);       // the voice ends, then the 1 s delay
            Assert.DoesNotContain("nowwise", AkSoundEngine.PostedEvents);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void D1_SpaceSkipsNumberKeysChooseAndBreakExitsUntilTheNextStart()
        {
            var conversation = ConversationInScene(@"
Stay a while, and listen to the long tale of the old mill by the river. # Ana # nowwise
What brings you here? # Ana # Play_Ana_02
The fire crackles.
* [The moon.] -> moon
* [The witch.] -> witch
== moon ==
It is full. # Bo # Play_Bo_02
-> END
== witch ==
She is gone. # Bo # Play_Bo_03 # brk
We should leave. # Bo # Play_Bo_04
-> END
");
            int exited = 0, ended = 0;
            ((IInteraction)conversation).OnInteractionExited += i => exited++;
            ((IInteraction)conversation).OnInteractionEnded += i => ended++;
            EngineLoop.Run(0.2f);
            conversation.StartConversation();
            var seen = new List<string>();
            // Runs a fixed 0.5 s, because the condition never holds; the long, voiceless first
            // line is still the only one seen, so its reading time exceeds 0.5 s.
            RunNoting(seen, () => false, 0.5f);
            Assert.Equal(new[] { "Ana: Stay a while, and listen to the long tale of the old mill by the river." }, seen);

            // After Space, the choice panel is expected within 0.5 s.
            EngineLoop.PressKey(KeyCode.Space);
            Assert.True(RunNoting(seen, () => HudUi.DialoguePanel.gameObject.activeInHierarchy, 0.5f));
            Assert.Equal("The witch.", HudUi.DialogueChoiceTwoText.text);     // the choices after an untagged line
            Assert.True(HudUi.DialogueChoiceTwoButton.gameObject.activeSelf);
            // Alpha2 picks the second choice, the witch branch, whose first line carries the brk
            // tag.
            EngineLoop.PressKey(KeyCode.Alpha2);
            // The break counts as an exit, not an end; a further second then passes to show that
            // the line after the break does not play.
            Assert.True(RunNoting(seen, () => exited > 0));
            EngineLoop.Run(1f);
            Assert.Equal("Bo: She is gone.", seen.Last());
            Assert.DoesNotContain("Play_Bo_04", AkSoundEngine.PostedEvents);
            // After the exit the conversation no longer reports Running.
            Assert.False(((IInteraction)conversation).Running);

            conversation.StartConversation();                    // the next start goes on after the break
            // The resumed conversation plays the line after the break and then ends.
            Assert.True(RunNoting(seen, () => ended > 0));
            Assert.Equal("Bo: We should leave.", seen.Last());
            // exited stays at 1, so reaching the end does not also count as an exit.
            Assert.Equal(1, exited);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void D1_LineTagsCutTheCameraAnimateTheSpeakerAndFireTriggerables()
        {
            var cameras = CameraDirectorInScene("Main", "Wide");
            var bell = Bell();
            // The first line carries a camera cut, a trigger tag, a face tag, a gesture and a
            // variant; the second is tagged skip and the third sd. Setup swaps in a mapping from
            // the tag bell to the Bell object, which t:bell names.
            var conversation = ConversationInScene(@"
Look there. # Ana # Play_Ana_01 # cam:Wide # t:bell # f:happy # g:3 # v:1
Ana nods. # Ana # skip
Bo thinks. # Bo # sd
Bye. # Bo # Play_Bo_01
", c => Set(c, "triggerableArray", new[] { new TriggerableMapping { triggerableTag = "bell", triggerable = bell } }));
            // The animators are fetched once; their parameters are read directly after each run.
            Animator ana = Speaker(conversation, "Ana").GetComponent<Animator>(), bo = Speaker(conversation, "Bo").GetComponent<Animator>();
            EngineLoop.Run(0.2f);
            conversation.StartConversation();

            var seen = new List<string>();
            // Runs only until the first subtitle appears, so the first line's tag effects are
            // checked while it is still on screen.
            Assert.True(RunNoting(seen, () => seen.Count == 1));
            // cam:Wide activated the director's camera named Wide.
            Assert.Equal("Wide", cameras.activeCamera.name);
            // t:bell fired the mapped bell, which set the Music state.
            Assert.Equal("Bell", AkSoundEngine.States["Music"]);
            Assert.True(ana.GetBool("talking"));
            // f:happy shows as the bool f_happy, g:3 as gesture 3 and v:1 as variant 1.
            Assert.True(ana.GetBool("f_happy"));
            Assert.Equal(3, ana.GetInteger("gesture"));
            Assert.Equal(1, ana.GetInteger("variant"));

            Assert.True(RunNoting(seen, () => bo.GetBool("talking")));   // the skip line passes unseen
            // Talking moves from Ana to Bo when Bo's line starts.
            Assert.False(ana.GetBool("talking"));
            Assert.True(RunNoting(seen, () => seen.Count == 2, 2f));      // Bo thinks in silence a while
            Assert.Equal(new[] { "Ana: Look there.", "Bo: Bye." }, seen);
            // Only two Play_ events post, so the skip and sd lines post no voice.
            Assert.Equal(new[] { "Play_Ana_01", "Play_Bo_01" }, AkSoundEngine.PostedEvents.Where(e => e.StartsWith("Play_")));
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D9 lip sync and gaze ----

        [Fact]
        public void D9_ASpokenLineDrivesTheSpeakersLipSyncAndTheListenersGaze()
        {
            // A director with the default Main camera is present for the conversation.
            CameraDirectorInScene();
            SpeakerCameraMapping Face(string name, Vector3 position, float yaw)
            {
                var go = Inactive(name);
                // Ana stands 2 units ahead of Bo and is turned 180 degrees, so the two face each
                // other.
                go.transform.position = position;
                go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
                go.AddComponent<LipSync>();                        // brings FaceDriver, mouth blends and ConversationFace
                var character = go.AddComponent<Character>();
                go.SetActive(true);
                // characterComp is filled here, unlike in the default speakers, so each
                // Character's Face is reachable.
                return new SpeakerCameraMapping { character = name, speaker = go, characterComp = character };
            }
            var faces = new[] { Face("Ana", new Vector3(0f, 0f, 2f), 180f), Face("Bo", Vector3.zero, 0f) };
            // The two lines are split by a newline, and setup swaps in these face-equipped
            // speakers.
            var conversation = ConversationInScene("Hello. # Ana # Play_Ana_Hello\nHi. # Bo # nowwise", c => Set(c, "speakerCameraArray", faces));
            FaceDriver anaDriver = faces[0].speaker.GetComponent<FaceDriver>();
            ConversationFace boFace = faces[1].characterComp.Face;
            bool ended = false;
            ((IInteraction)conversation).OnInteractionEnded += i => ended = true;
            EngineLoop.Run(0.2f);

            conversation.StartConversation();
            Assert.True(EngineLoop.RunUntil(() => anaDriver.isPlaying, 1f));   // the face follows the voice
            Assert.Same(faces[0].speaker.transform, boFace.lookAt);           // Bo looks at Ana's eyes
            // The face driver is expected to stop within 1 s, before the conversation ends.
            Assert.True(EngineLoop.RunUntil(() => !anaDriver.isPlaying, 1f));
            Assert.True(EngineLoop.RunUntil(() => ended, 3f));
            Assert.Null(boFace.lookAt);                                        // gazes are let go at the end
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        /// <summary>A left click at a point of the immediate-mode GUI (y down from the top), seen by the next frame's OnGUI.</summary>
        static void ClickGui(float x, float y)
        {
            // GUI y runs down from the top and mouse y up from the bottom, so y is flipped: on a
            // 600-pixel screen, a click at y 150 lands at mouse y 450.
            EngineLoop.SetMousePosition(new Vector3(x, Screen.height - y, 0f));
            EngineLoop.PressMouseButton(0);
            EngineLoop.Step(1f / 60f);
        }

        static LipsyncEvents DemoClip(string name)
        {
            var source = new GameObject(name + " source").AddComponent<AudioSource>();
            // 44100 × 3 samples at 44100 Hz on one channel make a 3 s clip.
            var clip = AudioClip.Create(name, 44100 * 3, 1, 44100, false);
            // Each entry pairs its own AudioSource with its clip and an annotation TextAsset.
            return new LipsyncEvents { audioPlayer = source, audioClip = clip, annoFile = new TextAsset("anno") };
        }

        [Fact]
        public void D9_LipsyncDemoScreensPlayAndStopByTheirButtons()
        {
            var face = new GameObject("Face");
            var demo = face.AddComponent<DemoAppl>();
            demo.m_driver = face.AddComponent<FaceDriver>();
            demo.lipsync = new[] { DemoClip("Hello"), DemoClip("Goodbye") };
            // One step lets the demo draw its buttons before any click.
            EngineLoop.Step(1f / 60f);
            ClickGui(90f, 150f);                          // the second clip's button
            Assert.True(demo.m_driver.isPlaying);
            // Playing assigns the chosen clip to that entry's own audio source.
            Assert.Same(demo.lipsync[1].audioClip, demo.lipsync[1].audioPlayer.clip);
            ClickGui(90f, 60f);                           // now "Stop Playback"
            Assert.False(demo.m_driver.isPlaying);
            // The realtime demo's buttons sit at the same points, so destroying the first demo
            // leaves only one GUI answering the clicks.
            UnityEngine.Object.Destroy(face);

            var mic = new GameObject("Mic face");
            var realtime = mic.AddComponent<DemoApplRealtime>();
            realtime.m_driver = mic.AddComponent<FaceDriverFromMic>();
            realtime.lipsync = new[] { DemoClip("Song") };
            EngineLoop.Step(1f / 60f);
            ClickGui(90f, 150f);                          // "Lipsync and Play Song"
            // This button first fills the recorder's annotation; a separate button then plays the
            // result.
            Assert.NotNull(realtime.m_driver.recorder.Anno);
            ClickGui(90f, 350f);                          // "Play Lipsyncd Song"
            Assert.True(realtime.m_driver.isPlaying);
            ClickGui(90f, 60f);
            Assert.False(realtime.m_driver.isPlaying);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D2 story state ----

        const string WitchStory = @"
VAR met_witch = false
VAR coins = 0
I know you now. # Ana
~ met_witch = true
~ coins = 5
Here, take these. # Ana
";

        [Fact]
        public void D2_SharedStoryVariablesReachEveryStoryAndSurviveSaveAndLoad()
        {
            // The controller is a singleton shared by every story it inits.
            var state = StoryStateController.Instance;
            var ana = new Ink.Runtime.Story(WitchStory);
            var bo = new Ink.Runtime.Story("VAR met_witch = false\nHave we met? # Bo");
            state.InitStory(ana);                       // as each conversation does on start
            state.InitStory(bo);
            while (ana.canContinue) ana.Continue();
            // Bo's story declares only met_witch, yet it reads the value set in Ana's story, as 1.
            Assert.Equal(1, bo.variablesState["met_witch"]);
            // coins is declared only in Ana's story, and the controller still answers the query
            // for it.
            Assert.True(state.QueryVariableState("coins", StoryStateController.QueryType.EqualTo, 5));
            // Both stories are deinited before the save.
            state.DeinitStory(ana); state.DeinitStory(bo);
            SaveDataManager.Instance.Save();

            EngineLoop.Reset();                         // a new session: load the save
            // The save data is read before the controller loads from it. A story made afterward
            // and then inited gets the saved values instead of its declared defaults.
            SaveDataManager.Instance.ReadSaveData();
            StoryStateController.Instance.Load();
            var later = new Ink.Runtime.Story("VAR met_witch = false\nVAR coins = 0\nWelcome back. # Bo");
            StoryStateController.Instance.InitStory(later);
            Assert.Equal(1, later.variablesState["met_witch"]);
            Assert.Equal(5, later.variablesState["coins"]);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Theory]
        [InlineData(5, "Rich")]
        [InlineData(2, "Poor")]
        public void D2_StoryQueryStartsTheBranchTheVariableChooses(int coins, string expected)
        {
            var story = new Ink.Runtime.Story("VAR coins = 0\nHm. # Bo");
            StoryStateController.Instance.InitStory(story);
            story.variablesState["coins"] = coins;      // the ink sets it while a conversation runs

            // Each run gets a fresh root holding the two branch queries and the main query.
            var root = InteractionRoot();
            var started = new List<string>();
            // Branch builds a StoryQuery that starts only on a custom start and notes its name
            // when it starts; its asset is returned as a target for the main query.
            InteractionSO Branch(string name)
            {
                var so = InteractionAsset(name);
                var q = Interactive<StoryQuery>(root, name, so, c => Set(c, "startOn", InteractionTrigger.CustomStart));
                ((IInteraction)q).OnInteractionStarted += i => started.Add(name);
                return so;
            }
            var rich = Branch("Rich"); var poor = Branch("Poor");
            // The main query compares coins with 4 by greater-than-or-equal: 5 ≥ 4 starts Rich,
            // and 2 < 4 starts Poor.
            var query = Interactive<StoryQuery>(root, "Query", InteractionAsset("Query"), q =>
            {
                Set(q, "queryType", StoryStateController.QueryType.GreaterThanEqualTo);
                Set(q, "queryParameter", "coins");
                Set(q, "comparisonInt", 4);
                Set(q, "succeeded", rich);
                Set(q, "failed", poor);
            });
            EngineLoop.RunUntil(() => started.Count > 0, 3f);   // scene setup and launch; the query auto-starts
            // A further half second shows that the other branch does not also start.
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { expected }, started);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D3 subtitles ----

        static Conversation SubtitleSource(bool background)
        {
            // The object is never activated; it serves only as the source key passed to the HUD's
            // subtitle calls, with backgroundConversation set.
            var c = Inactive(background ? "Chatter" : "Talk").AddComponent<Conversation>();
            return Set(c, "backgroundConversation", background);
        }

        [Fact]
        public void D3_SubtitlesWrapKeepForegroundOverBackgroundAndFollowTheSetting()
        {
            var hud = HUD.Instance;
            Conversation talk = SubtitleSource(false), chatter = SubtitleSource(true);
            // The text is longer than one subtitle line, so it comes back split in two, breaking
            // after "never".
            hud.SetSubtitleText("Ana: I have walked these woods for many years and never once seen the lights that you describe to me tonight.", talk);
            hud.ShowSubtitles();
            Assert.Equal(new[] { "Ana: I have walked these woods for many years and never", "once seen the lights that you describe to me tonight." }, SubtitleLines());

            hud.SetSubtitleText("Bo: Fine weather.", chatter);          // background chatter waits for the foreground
            Assert.StartsWith("Ana:", Subtitle());
            // After the foreground source is removed, the same background text is set again and
            // now shows.
            hud.RemoveSubtitleSource(talk);
            hud.SetSubtitleText("Bo: Fine weather.", chatter);
            Assert.Equal("Bo: Fine weather.", Subtitle());

            var slider = (Slider)Get(hud.PauseMenuScreen.SettingsScreen.SettingsController, "_subTitlesSlider");
            slider.value = 0f;                                             // subtitles off in the settings
            Assert.Equal("", Subtitle());
            // Turning the slider back on shows the last text again without a new SetSubtitleText.
            slider.value = 1f;
            Assert.Equal("Bo: Fine weather.", Subtitle());
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D4 timeline ----

        static TimelineClip Clip<T>(TrackAsset track, double start, double duration) where T : ScriptableObject, IPlayableAsset
        {
            // Creates a clip of asset type T on the track and places it at start for duration,
            // both in timeline seconds.
            var clip = track.CreateClip<T>();
            clip.start = start; clip.duration = duration;
            return clip;
        }

        [Fact]
        public void D4_TimelinePlaysVoiceSubtitleCameraCutPostProcessingAndEvents()
        {
            var cameras = CameraDirectorInScene();
            var ana = new GameObject("Ana");
            var closeup = new GameObject("Closeup").AddComponent<Camera>();
            var post = new GameObject("Post").AddComponent<PostProcessingController>();
            var bell = Bell();

            // The timeline gets four tracks: an ink line at 0-1 s, a camera cut at 0-1.5 s,
            // post-processing at 0-2 s, and events with a bell trigger at 0.5 s and a
            // focus-on-speaker at 1 s.
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            var ink = timeline.CreateTrack<fenlarix.rip.InkTrack>("Ink");
            ((InkClip)Clip<InkClip>(ink, 0, 1).asset).SetData(new InkData { wwiseEventName = "Play_Ana_Night", wwiseEventCharacter = "Ana", inkScriptLine = "The night is long." });
            var cut = timeline.CreateTrack<RipCamTrack>("Cut");
            Clip<RipCamClip>(cut, 0, 1.5);
            var pps = timeline.CreateTrack<PPSControlTrack>("PPS");
            var profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            // These depth-of-field values, focus 6 and aperture 2, are read back from the
            // controller while the clip plays.
            profile.depthOfField.settings = new DepthOfFieldModel.Settings { focusDistance = 6f, aperture = 2f };
            ((PPSControlClip)Clip<PPSControlClip>(pps, 0, 2).asset).template.profile = profile;
            var events = timeline.CreateTrack<EventTrack>("Events");
            ((EventTrackClip_Triggerable)Clip<EventTrackClip_Triggerable>(events, 0.5, 0.1).asset).triggerable.exposedName = "bell";
            ((EventTrackClip_CameraFocus)Clip<EventTrackClip_CameraFocus>(events, 1, 0.1).asset).behaviour = eBehaviourCameraFocusOn.Speaker;

            var directorGo = Inactive("Timeline");
            var director = directorGo.AddComponent<PlayableDirector>();
            // playOnAwake is off, so only the interaction starts playback, and wrap mode None
            // neither loops nor holds the last frame.
            director.playOnAwake = false;
            director.extrapolationMode = DirectorWrapMode.None;
            director.playableAsset = timeline;
            // Bindings tie the ink track to Ana, the cut to the close-up camera and
            // post-processing to the controller; the bell is the exposed reference named bell,
            // which the trigger clip resolves.
            director.SetGenericBinding(ink, ana);
            director.SetGenericBinding(cut, closeup);
            director.SetGenericBinding(pps, post);
            director.SetReferenceValue("bell", bell);
            // The setup tools' cameraFocus is None, so the focus seen later comes from the
            // timeline's event at 1 s.
            Set(directorGo.AddComponent<TalvozaTimeLineSetupTools>(), "cameraFocus", eBehaviourCameraFocusOn.None);
            directorGo.SetActive(true);
            // The cutscene is its own interaction on a fresh root, started only by a custom start.
            var play = Interactive<PlayTimelineInteraction>(InteractionRoot(), "Cutscene", InteractionAsset("Cutscene"), p =>
            {
                p.startOn = InteractionTrigger.CustomStart;
                Set(p, "timeline", director);
            });
            bool ended = false;
            ((IInteraction)play).OnInteractionEnded += i => ended = true;
            EngineLoop.Run(0.2f);

            Assert.True(HudUi.InGameHudPanel.gameObject.activeSelf);
            Assert.True(InteractionHelpers.TryCustomStart(((IInteraction)play).Wrapper.InteractionSo));
            // At 0.25 s the line, the cut and the post-processing clip are active, and the bell at
            // 0.5 s has not yet fired.
            EngineLoop.Run(0.25f);
            Assert.False(HudUi.InGameHudPanel.gameObject.activeSelf);     // the HUD makes way for the cutscene
            Assert.Equal("Ana: The night is long.", Subtitle());
            Assert.Same(ana, AkSoundEngine.PostedEventTargets[AkSoundEngine.PostedEvents.ToList().IndexOf("Play_Ana_Night")]);
            Assert.Same(closeup, cameras.activeCamera);
            Assert.Equal(6f, post.depthOfField.focusDistance, 3);
            Assert.Equal(2f, post.depthOfField.aperture, 3);
            // At 0.75 s the bell event has fired.
            EngineLoop.Run(0.5f);
            Assert.Equal("Bell", AkSoundEngine.States["Music"]);
            // At 1.25 s the ink clip, which ended at 1 s, is over and the focus event at 1 s has
            // run.
            EngineLoop.Run(0.5f);
            Assert.Equal("", Subtitle());                              // the line's clip is over
            Assert.Same(ana, cameras.FocusObject);                     // the camera focuses on the speaker
            // Playback ends with the last clip at 2 s; then the interaction ends, the director
            // reads Paused and the HUD panel returns.
            Assert.True(EngineLoop.RunUntil(() => ended, 2f));
            Assert.Equal(PlayState.Paused, director.state);
            Assert.True(HudUi.InGameHudPanel.gameObject.activeSelf);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void D4_ACutWithoutSetupToolsShowsItsCameraOnlyDuringTheClipAndRigClipsAttach()
        {
            // The camera starts inactive, and the cut clip is expected to switch it on and off.
            var closeup = Inactive("Closeup").AddComponent<Camera>();
            var rig = Inactive("Ana");
            rig.AddComponent<Animator>();
            var hand = new GameObject("Hand_R");
            hand.transform.SetParent(rig.transform, false);
            var lantern = new GameObject("Lantern");
            var attach = rig.AddComponent<RigAttachPoints>();
            // The attachment finds Hand_R by bone name under the rig and is not applied at
            // start-up, so the lantern stays loose until the take clip runs.
            var attachment = new RigAttachPoints.RigAttachment
            {
                boneLookupMethod = RigAttachPoints.BoneLookupType.BoneName, nameOfBoneToAttachTo = "Hand_R", attachAtStartup = false
            };
            Set(attachment, "item", lantern);
            Set(attach, "attachments", new List<RigAttachPoints.RigAttachment> { attachment });
            rig.SetActive(true);

            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            var cut = timeline.CreateTrack<RipCamTrack>("Cut");
            // The cut runs 0.5-1.0 s. The take at 0.2 s applies the attachment and the drop at 1.2
            // s removes it, each reaching the rig component through the exposed name rig.
            Clip<RipCamClip>(cut, 0.5, 0.5);
            var rigTrack = timeline.CreateTrack<EventTrack_RigAttach>("Rig");
            var take = (EventTrackClip_RigAttach)Clip<EventTrackClip_RigAttach>(rigTrack, 0.2, 0.1).asset;
            take.behaviour = RigAttachPoints.TriggerableBehaviour.ApplyAttachmentSettings;
            take._rigAttach.exposedName = "rig";
            var drop = (EventTrackClip_RigAttach)Clip<EventTrackClip_RigAttach>(rigTrack, 1.2, 0.1).asset;
            drop.behaviour = RigAttachPoints.TriggerableBehaviour.RemoveAttachmentSettings;
            drop._rigAttach.exposedName = "rig";
            var directorGo = Inactive("Timeline");
            var director = directorGo.AddComponent<PlayableDirector>();
            director.playableAsset = timeline;                  // plays on awake
            director.extrapolationMode = DirectorWrapMode.None;
            director.SetGenericBinding(cut, closeup);
            director.SetReferenceValue("rig", attach);
            directorGo.SetActive(true);

            // At 0.35 s the take has run and the cut has not begun.
            EngineLoop.Run(0.35f);
            Assert.Same(hand.transform, lantern.transform.parent);
            Assert.False(closeup.gameObject.activeSelf);
            // At 0.65 s the cut is on.
            EngineLoop.Run(0.3f);
            Assert.True(closeup.gameObject.activeSelf);
            // At 1.15 s the cut is over and the camera is off again.
            EngineLoop.Run(0.5f);
            Assert.False(closeup.gameObject.activeSelf);
            // At 1.45 s the drop has run and the lantern has no parent.
            EngineLoop.Run(0.3f);
            Assert.Null(lantern.transform.parent);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D5 Slate cutscenes ----

        static T Child<T>(Transform parent, string name) where T : Component
        {
            // Makes a named child under parent and returns the added component; Slate tracks and
            // clips are built as children of their group.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void D5_CutscenePlaysItsWwiseAndInkClipsOnTheActorAndRestoresTheHud()
        {
            var hud = HUD.Instance;
            var ana = new GameObject("Ana");
            var scene = Inactive("Cutscene");
            var cutscene = scene.AddComponent<Slate.Cutscene>();
            scene.AddComponent<SlateActorEntitySOFixup>();
            var group = Child<Slate.ActorGroup>(scene.transform, "Ana group");
            group.actor = ana;
            // Steps is a Wwise clip at 0.2-0.7 s on the actor's audio track.
            var steps = Child<Slate.ActionClips.PlayWwiseEvent>(Child<Slate.ActorWwiseTrack>(group.transform, "Audio").transform, "Steps");
            steps.eventName = "Play_Cut_Steps"; steps.character = "Ana"; steps.startTime = 0.2f; steps.length = 0.5f;
            var line = Child<Slate.ActionClips.RunInkScriptLine>(Child<Slate.InkTrack>(group.transform, "Ink").transform, "Line");
            line.inkScriptName = "Forest"; line.inkScriptLine = "Ana: We are late."; line.wwiseEventName = "Play_Ana_Late";
            // The ink line runs 0.5-1.5 s with its voice event.
            line.startTime = 0.5f; line.length = 1f;
            var unnamed = Child<Slate.ActionClips.RunInkScriptLine>(line.transform.parent, "Unnamed");   // no script: not valid, not played
            unnamed.inkScriptName = ""; unnamed.inkScriptLine = "Ana: Psst."; unnamed.wwiseEventName = "Play_Ana_Psst";
            unnamed.startTime = 0.2f; unnamed.length = 0.2f;
            scene.SetActive(true);
            var play = Interactive<PlayCutsceneOnInteraction>(InteractionRoot(), "Cutscene trigger", InteractionAsset("Forest"), c =>
            {
                Set(c, "cutscene", cutscene);
                Set(c, "startOn", InteractionTrigger.CustomStart);
            });
            bool ended = false;
            ((IInteraction)play).OnInteractionEnded += i => ended = true;
            EngineLoop.Run(0.2f);

            Assert.True(HudUi.InGameHudPanel.gameObject.activeSelf);
            Assert.True(InteractionHelpers.TryCustomStart(((IInteraction)play).Wrapper.InteractionSo));
            // At 0.3 s the cutscene has started, the HUD is hidden and the steps clip has posted.
            EngineLoop.Run(0.3f);
            Assert.False(HudUi.InGameHudPanel.gameObject.activeSelf);
            // Only these two flag bits are compared, so other hidden elements do not affect the
            // checks.
            var hidden = (uint)(fenlarix.rip.ui.UIElementsConfig.UIElementFlags.InGameHUD | fenlarix.rip.ui.UIElementsConfig.UIElementFlags.Interactions);
            Assert.Equal(hidden, fenlarix.rip.ui.UIElementsConfig.Instance.CurrentlyHiddenUIElements & hidden);   // the fixup's HUD lock
            Assert.Same(ana, AkSoundEngine.PostedEventTargets[AkSoundEngine.PostedEvents.ToList().IndexOf("Play_Cut_Steps")]);
            // At 0.8 s the ink line shows and its voice has posted on Ana.
            EngineLoop.Run(0.5f);
            Assert.Equal("Ana: We are late.", Subtitle());
            Assert.Same(ana, AkSoundEngine.PostedEventTargets[AkSoundEngine.PostedEvents.ToList().IndexOf("Play_Ana_Late")]);
            Assert.True(EngineLoop.RunUntil(() => ended, 2f));
            // One more step passes after the end before the subtitle and HUD are checked as
            // restored.
            EngineLoop.Step(1f / 60f);
            Assert.Equal("", Subtitle());
            Assert.True(HudUi.InGameHudPanel.gameObject.activeSelf);
            Assert.Equal(0u, fenlarix.rip.ui.UIElementsConfig.Instance.CurrentlyHiddenUIElements & hidden);
            Assert.False(cutscene.isActive);
            // The unnamed clip's event never posts.
            Assert.DoesNotContain("Play_Ana_Psst", AkSoundEngine.PostedEvents);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        // ---- D6 timed events ----

        [Fact]
        public void D6_TimedEventsFireOnceEachAtTheirTime()
        {
            // Two events: ShowHUD at 0.5 s and Hit at 1.0 s after the start.
            var data = Set(Asset<TimedEventDataSO>("Fight"), "timedEventList", new[]
            {
                new TimedEventData { fireTime = 0.5, functionName = "ShowHUD" },
                new TimedEventData { fireTime = 1.0, functionName = "Hit" },
            });
            var go = new GameObject("Fighter");
            var processor = go.AddComponent<TimedEventProcessor>();
            var fired = new List<(string name, float time)>();
            // The registered callback receives each fired event; the test logs its name and the
            // time.
            processor.Register(d => fired.Add((d.functionName, Time.time)));
            processor.SetData(data);
            processor.Init();

            EngineLoop.Run(1f);
            Assert.Empty(fired);               // nothing fires before StartProcess

            // Reset followed by StartProcess begins timing. After 0.4 s nothing has fired; after 2
            // s more both events have fired, in order.
            processor.Reset();
            processor.StartProcess();
            EngineLoop.Run(0.4f);
            Assert.Empty(fired);
            EngineLoop.Run(2f);
            Assert.Equal(new[] { "ShowHUD", "Hit" }, fired.Select(f => f.name));
            // fired[0] minus fired[1] is 0.5 - 1.0 = -0.5, with 0.05 allowed either side.
            Assert.InRange(fired[0].time - fired[1].time, -0.55f, -0.45f);

            processor.Reset();                 // a replay fires them again, once
            EngineLoop.Run(2f);
            // Two more entries make four, so each event fires once per run.
            Assert.Equal(4, fired.Count);
        }

        // ---- D7 sound ----

        [Fact]
        public void D7_SoundHelpersPostTheirWwiseEvents()
        {
            // SoundEffects is looked up by name in the HUD's assembly and added by type.
            var type = typeof(HUD).Assembly.GetType("fenlarix.rip.SoundEffects");
            var actor = new GameObject("Actor");
            actor.AddComponent(type);
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // The material name carries an " (Instance)" suffix, and the footstep switch is
            // expected to read Gravel without it.
            floor.material = new PhysicMaterial("Gravel (Instance)");
            // The engine loop's raycasts report a hit on this floor at the origin.
            EngineLoop.SetRaycastHit(new RaycastHit { collider = floor, point = Vector3.zero });
            actor.SendMessage("Footstep", "Play_Footstep");      // as an animation event calls it
            actor.SendMessage("Foley", "Play_Cloth");
            actor.SendMessage("SFX", "Play_Door");

            foreach (var t in Bell().GetComponents<ITriggerable>()) Assert.True(t.OnTrigger());   // as a line's trigger tag fires it

            var button = new GameObject("Choice1");
            button.AddComponent<DialogueChoiceButtonRollonEvent>();
            // A pointer-enter on the choice button posts the roll-on event.
            ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

            // Events are recorded in call order; the bell posts none and only sets the Music
            // state.
            Assert.Equal(new[] { "Play_Footstep", "Play_Cloth", "Play_Door", AkEventId.PLAY_BRANCHING_OPTION_ROLLON }, AkSoundEngine.PostedEvents);
            // The first event, the footstep, posts on the actor.
            Assert.Same(actor, AkSoundEngine.PostedEventTargets[0]);
            Assert.Equal("Gravel", AkSoundEngine.Switches["Footsteps"]);       // the ground under the foot
            Assert.Equal("Bell", AkSoundEngine.States["Music"]);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- D8 dialogue box ----

        [Fact]
        public void D8_DialogueBoxAnswersYesNoAndOk()
        {
            var box = HUD.Instance.DialogueBox;                 // the HUD's box, as the pause menu uses it
            // The buttons and the statement text are read from the box's fields by name.
            Button left = (Button)Get(box, "leftButton"), middle = (Button)Get(box, "middleButton"), right = (Button)Get(box, "rightButton");
            var statement = (Text)Get(box, "statementText");
            var answers = new List<string>();

            box.InitialiseYesNoDialogue("Quit to the menu?", () => answers.Add("yes"), () => answers.Add("no"));
            box.Show();
            Assert.Equal("Quit to the menu?", statement.text);
            Assert.Equal(I2.Loc.ScriptLocalization.Dialogue.YES, left.GetComponentInChildren<Text>().text);
            Assert.Equal(I2.Loc.ScriptLocalization.Dialogue.NO, right.GetComponentInChildren<Text>().text);
            Click(middle.gameObject);                       // disabled in a yes/no box
            // The right button answers no.
            Click(right.gameObject);
            Assert.Equal(new[] { "no" }, answers);

            // Re-initialising as an OK box replaces the yes/no callbacks.
            box.InitialiseOkDialogue("Saved.", () => answers.Add("ok"));
            Click(left.gameObject);                          // the old yes callback is gone, the button off
            Click(middle.gameObject);
            Assert.Equal(I2.Loc.ScriptLocalization.Dialogue.OK, middle.GetComponentInChildren<Text>().text);
            // Hide deactivates the box.
            box.Hide();
            Assert.Equal(new[] { "no", "ok" }, answers);
            Assert.False(box.gameObject.activeSelf);
        }

        // ---- D10 ambiance ----

        [Fact]
        public void D10_AmbianceFlickersItsLightWithinItsBounds()
        {
            var go = Inactive("Torch");
            var light = go.AddComponent<Light>();
            // Distribution is a non-public nested enum, so its Even value is found by reflection
            // and parsed from its name.
            Set(go.AddComponent<Ambiance>(), "distribution", Enum.Parse(typeof(Ambiance).GetNestedType("Distribution", System.Reflection.BindingFlags.NonPublic), "Even"));
            go.SetActive(true);

            EngineLoop.Run(1f);                  // fills the smoothing windows with samples
            var ranges = new List<float>(); var intensities = new List<float>();
            // Thirty 60 Hz frames, half a second, are sampled.
            for (int i = 0; i < 30; i++)
            {
                EngineLoop.Step(1f / 60f);
                ranges.Add(light.range); intensities.Add(light.intensity);
            }
            // Range stays within 3-5 and intensity within 0.9-1.1 on every sampled frame.
            Assert.All(ranges, r => Assert.InRange(r, 3f, 5f));
            Assert.All(intensities, v => Assert.InRange(v, 0.9f, 1.1f));
            // More than 10 distinct values of each among 30 samples shows that the light keeps
            // changing.
            Assert.True(ranges.Distinct().Count() > 10 && intensities.Distinct().Count() > 10);
        }
    }
}
