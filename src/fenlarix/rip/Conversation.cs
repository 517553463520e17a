/*
 * Runs an Ink story as an in-game conversation. Each frame, Update reads the next story line,
 * parses its tags into a ConversationNode, plays its Wwise voice event and lip sync, moves the
 * camera, shows the subtitle or the dialogue choices, and fires tagged triggers. StartConversation
 * only schedules StartConversationPrivate after StartDelay. EndConversation, ExitConversation and
 * TerminateConversation all go through CloseDownConversation; the first two then raise their event
 * after any fade delay. The readyToContinue flag gates reading the next line; the audio-finished
 * callback, the text-length timer, the space key and a choice selection set it. The lookup
 * dictionaries are built lazily from the serialized arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Ink.Runtime;
using TMPro;
using System;


namespace fenlarix.rip
{
/// <summary>
/// Implements IInteraction so the interaction system can start, end, exit or terminate it through
/// the hooks below, and ISubtitleSource so the HUD can track it as the owner of the subtitle text.
/// </summary>
public sealed class Conversation : MonoBehaviour, IInteraction, ISubtitleSource
{
  [SerializeField] private TextAsset ink;

  /// <summary>
  /// Created lazily from the ink asset's text in Reinit when still null; SetStory replaces it.
  /// </summary>
  [SerializeField, HideInInspector] private Ink.Runtime.Story story;
  /// <summary>
  /// Converted by Reinit into triggerableMap, keyed by triggerableTag, for FireTrigger.
  /// </summary>
  [SerializeField] private TriggerableMapping[] triggerableArray;
  /// <summary>
  /// Entries are added to cameraMap under their cameraTag, next to the per-character cameras.
  /// </summary>
  [SerializeField] private CameraMapping[] cameraOverrideArray;
  /// <summary>
  /// Source for characterCameraMap and cameraMap; VerifyCameraArray fills each entry's speaker,
  /// characterComp and camera.
  /// </summary>
  [SerializeField] private SpeakerCameraMapping[] speakerCameraArray;

  private ui.GuiViewConfigData guiViewConfigData;

  /// <summary>
  /// These maps are built by Reinit only when empty or the wrong size, so clearing one forces a
  /// rebuild on the next frame.
  /// </summary>
  private Dictionary<string, MonoBehaviour> triggerableMap = new Dictionary<string, MonoBehaviour>();
  private Dictionary<string, Camera> cameraMap = new Dictionary<string, Camera>();
  private Dictionary<string, SpeakerCameraMapping> characterCameraMap = new Dictionary<string, SpeakerCameraMapping>();
  /// <summary>
  /// Holds the nodes of lines that parsed with tags. The last entry is the line now playing, or the
  /// line that carries the pending choices. StopLastLine and Stop remove entries only while the
  /// story has no current choices.
  /// </summary>
  [SerializeField, HideInInspector] private List<ConversationNode> utterances = new List<ConversationNode>();
  /// <summary>
  /// Update calls ShowDialogueChoice on every frame while choices wait, so this keeps the HUD from
  /// being rebuilt for the same node.
  /// </summary>
  ConversationNode LastDisplayedConversationChoice = null;

  /// <summary>
  /// Filled on first use by FocusCamera, which takes it by ref and falls back to
  /// CameraDirector.director.
  /// </summary>
  [SerializeField, HideInInspector] private CameraDirector cameraDirector;

  public TextAsset Ink { get { return ink; } }
  public SpeakerCameraMapping[] SpeakerCameraArray { get { return speakerCameraArray; } }
  public bool IsBackgroundConversation { get { return backgroundConversation; } }

  /// <summary>
  /// Resolves each mapping's entity to a scene Character through ActorList and its cameraSO to a
  /// Camera. Both maps are then cleared so that the next Reinit rebuilds them from the updated
  /// entries.
  /// </summary>
  private void VerifyCameraArray()
  {
    ActorList actorList = Singleton<ActorList>.Instance;
    for (int i = 0; i < speakerCameraArray.Length; i++)
    {
      if (speakerCameraArray[i].entity)
      {
        Character characterOfType = actorList.GetCharacterOfType(speakerCameraArray[i].entity);
        if (characterOfType)
        {
          speakerCameraArray[i].speaker = characterOfType.gameObject;
          speakerCameraArray[i].characterComp = characterOfType;
        }
      }
      if (speakerCameraArray[i].cameraSO)
      {
        speakerCameraArray[i].camera = speakerCameraArray[i].cameraSO.Instance?.Camera;
      }
    }
    characterCameraMap.Clear();
    cameraMap.Clear();
  }

  /// <summary>
  /// Called every frame from Update and once from OnStart. Each map is rebuilt only when stale:
  /// characterCameraMap when its count differs from the array length (for example 2 entries against
  /// 3 mappings), cameraMap and triggerableMap when empty. Dictionary.Add throws on a repeated key,
  /// so character names, camera tags and trigger tags must all be distinct. A camera tag must also
  /// differ from every character name, because both kinds of key share cameraMap.
  /// </summary>
  private void Reinit()
  {
    if (characterCameraMap.Count != speakerCameraArray.Length)
    {
      characterCameraMap.Clear();
      for (int i = 0; i < speakerCameraArray.Length; i++)
      {
        characterCameraMap.Add(speakerCameraArray[i].character, speakerCameraArray[i]);
      }
    }

    if (cameraMap.Count == 0)
    {
      var length = speakerCameraArray.Length;
      for (int i = 0; i < length; i++)
      {
        var camera = speakerCameraArray[i].cameraSO?.Instance?.Camera;
        // Mappings whose camera has not resolved, or that have no character name, are left out. If
        // none resolve, cameraMap stays empty and the rebuild is retried every frame.
        if ((camera != null) && !string.IsNullOrEmpty(speakerCameraArray[i].character))
        {
          cameraMap.Add(speakerCameraArray[i].character, speakerCameraArray[i].cameraSO?.Instance?.Camera);
        }
      }

      // Populate camera map with the camera overrides.
      if (cameraOverrideArray != null)
      {
        for (int j = 0; j < cameraOverrideArray.Length; j++)
        {
          var camera = cameraOverrideArray[j].cameraSO?.Instance?.Camera;
          if (camera != null && !string.IsNullOrEmpty(cameraOverrideArray[j].cameraTag))
          {
            cameraMap.Add(cameraOverrideArray[j].cameraTag, cameraOverrideArray[j].cameraSO?.Instance?.Camera);
          }
        }
      }
    }

    if (triggerableArray != null && triggerableMap.Count == 0)
    {
      int num5 = triggerableArray.Length;
      for (int k = 0; k < num5; k++)
      {
        triggerableMap.Add(triggerableArray[k].triggerableTag, triggerableArray[k].triggerable);
      }
    }

    // Builds the story only on first need; SetStory also rewinds it and sets readyToContinue.
    if ((story == null) && (ink != null)) SetStory(new Ink.Runtime.Story(ink.text));
  }

  /// <summary>
  /// Force-stops the last line's audio and ends any running conversation before the swap, so no
  /// callback from the old story advances the new one. ResetConversation then rewinds the new
  /// story.
  /// </summary>
  public void SetStory(Ink.Runtime.Story newStory)
  {
    StopLastLine(true);
    EndConversation();
    utterances.Clear();

    story = newStory;
    ResetConversation();
  }

  /// <summary>
  /// Runs in this order: map upkeep, debug restart, end checks, timer, skip key, end or choice
  /// handling, reading one line, choice keys. At most one story line is read per frame.
  /// </summary>
  private void Update()
  {
    Reinit();

    // restart conversation at start event
    if (Input.GetKeyDown(KeyCode.R))
    {
      if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
      {
        ResetConversation();
        Debug.Log(@"Conversation: Key 'R' pressed. Conversation Restarted.");
      }
    }

    // The Ctrl+R restart above still works while idle; everything below needs a running
    // conversation.
    if (!conversationIsRunning)
    {
      return;
    }
    if (story == null)
    {
      EndConversation();
      return;
    }

    // Fallback timer for lines whose audio event did not post (eventID 0). lineDuration counts
    // down by frame time, and once it is below zero the conversation may continue.
    if (testUseTimer)
    {
      if (lineDuration < 0)
      {
        readyToContinue = true;
        testUseTimer = false;
      }
      else
      {        
        lineDuration -= Time.deltaTime;
      }
    }

    // allow skipping of conversation through UI
    if (!backgroundConversation && allowSkipDialogue && (Input.GetKeyDown("space")))
    {
      ContinueConversation();
      Debug.Log(@"Conversation: Key 'Space' pressed. Conversation line skipped.");
    }

    // When the story is out of text, or the last line asked to break, the code shows choices if
    // there are any. If text remains but a break was requested it exits, which raises
    // OnInteractionExited; otherwise it ends, which raises OnInteractionEnded. Both paths clear
    // readyToContinue through CloseDownConversation, so the reading block below is skipped. With
    // choices, canContinue is false, so that block is skipped as well.
    if (readyToContinue)
    {
      if (story.canContinue == false || breakAfterLine == true)
      {
        if (story.currentChoices.Count > 0)
        {
          // Choice selector
          if (utterances.Count > 0)
          {
            ShowDialogueChoice(utterances.Last());
          }
        }
        else if ((story.canContinue == true) && (breakAfterLine == true))
        {
          ExitConversation();
        }
        else
        {
          // nothing left to say, so end the conversation
          EndConversation();
        }
      }


    }

    // story.Continue advances the Ink state by one line, whether or not the line turns out to
    // carry tags.
    if (readyToContinue && story.canContinue)
    {
      // conversation is not over
      var node = new ConversationNode(this);
      // parse commands.
      var line = story.Continue();
      Debug.Log("line: " + line);
      // Lines without tags are neither stored nor played; the next line is read on the following
      // frame.
      bool result = InkStoryParser.ParseTags(story, line, characterCameraMap, this.gameObject, ref node);
      if (result)
      {
        // Stopping first silences the previous line and drops its node, unless choices are
        // pending, before the new node becomes the last one.
        StopLastLine();

        utterances.Add(node);
        // "skip" only moves the camera without refocusing and leaves readyToContinue true, so the
        // next line is read on the next frame. "skipWithDelay"/"sd" animates the speaker and
        // waits. Its lineDuration is replaced by CalcClipLength below when the utterance's eventID
        // is 0. Any other event name plays the voice line and shows its subtitle, then waits for
        // the audio callback or the timer.
        switch (node.utterance._eventName)
        {
          case "skip":
            FocusCamera(node, ref cameraDirector, characterCameraMap, cameraMap, backgroundConversation, false);
            break;
          case "skipWithDelay":
          case "sd":
            lineDuration = node.utterance.delay;
            FocusCamera(node, ref cameraDirector, characterCameraMap, cameraMap, backgroundConversation, true);
            SetCharacterTalking(node.utterance.speaker, true, node.utterance.gesture, node.utterance.variant, node.utterance.feeling);
            readyToContinue = false;
            break;
          default:
            PlayLine(node, ref cameraDirector, characterCameraMap, cameraMap, backgroundConversation);
            ShowSubtitle(node.subtitle);
            readyToContinue = false;
            break;
        }
        // Fired for every stored line, whichever branch ran; an empty tag does nothing.
        FireTrigger(node.utterance.trigger);

        // Read on a later frame, once readyToContinue is true again.
        breakAfterLine = node.utterance.breakAfterLine;
      }

      // An eventID of 0 means no Wwise event was posted for this node, so the line is timed from
      // its subtitle text instead. A null utterance compares as not equal here.
      if (node.utterance?.eventID == 0)
      {
        testUseTimer = true;
        lineDuration = CalcClipLength(node);
      }

      // for each choice
      if (story.currentChoices.Count > 0)
      {
        // Choices are attached to the node that will be shown: the one just read, or the last
        // stored one when that line was not stored. ShowDialogueChoice reads them from the last
        // utterance, and StopLastLine keeps that utterance while choices exist.
        ConversationNode choiceNode = result || utterances.Count == 0 ? node : utterances.Last();
        for (int i_choice = 0; i_choice < story.currentChoices.Count; i_choice++)
        {
          Choice newChoice = new Choice(story.currentChoices[i_choice].text, i_choice);
          choiceNode.choices.Add(newChoice);
          Debug.Log("choice " + (i_choice + 1) + ". " + newChoice.subtitle);
        }
      }
    }


    // Number keys pick a choice directly: Alpha1 selects index 0 and Alpha0 selects index 9. The
    // break makes only the first pressed key count in a frame.
    if (story.currentChoices.Count > 0)
    {
      // Cheeky temporary selection of choice.
      for (int i_key = 0; i_key < keys.Length; i_key++)
      {
        if (Input.GetKeyDown(keys[i_key]))
        {
          ConversationChoiceSelected(i_key);
          Debug.Log(@"Conversation: Key '" + keys[i_key] + "' pressed. Conversation choice selection made.");
          break; // Exit the loop if key found.
        }
      }
    }
  }

  private void ReadyToContinueConversation()
  {
    readyToContinue = true;
  }

  #region Public Interface

  // There are so many variations on these ...
  public bool StartConversation(bool doFades)
  {
    // Uses the same setting for the fade at start and at end.
    return StartConversation(doFades, doFades);
  }

  /// <summary>
  /// The fade flags are stored before starting, because EndConversation and ExitConversation read
  /// useFadeoutOnEnd later. The fade-in is scheduled only when the start was accepted, on the same
  /// StartDelay as the story start.
  /// </summary>
  public bool StartConversation(bool doFadesOnStart, bool doFadesOnEnd)
  {
    useFadeoutOnStart = doFadesOnStart;
    useFadeoutOnEnd = doFadesOnEnd;
    var result = StartConversation();
    if (result)
      if (useFadeoutOnStart)
        Invoke("DoFadeIn", StartDelay);
    return result;
  }

  /// <summary>
  /// The 0.2 s fade is shorter than the 0.4 s fadeTime + halfBlackoutTime that EndConversation
  /// waits before raising its event.
  /// </summary>
  private void DoFadeOut()
  {
    float fade_time = 0.2f;
    Singleton<FadeOut>.Instance.TriggerFadeOut(fade_time);
  }

  private void DoFadeIn()
  {
    float fade_time = 0.2f;
    Singleton<FadeOut>.Instance.TriggerFadeIn(fade_time);
  }

  /// <summary>
  /// Refuses while running, while a start is already pending during StartDelay, or when another
  /// conversation in the group will not be interrupted. The HUD state and subtitles are applied and
  /// OnInteractionStarted is raised at once, before StartConversationPrivate runs after StartDelay.
  /// </summary>
  public bool StartConversation()
  {
    if (conversationIsRunning) return false;
    if (conversationStartPending) return false;
    if (!EndConversationsInGroup())
      return false;
    conversationStartPending = true;
    HUD hud = Singleton<HUD>.Instance;
    if (!backgroundConversation && applyConversationHUDState)
      hud.OnStandaloneConversationStarted(this);
    hud.ShowSubtitles();
    Invoke("StartConversationPrivate", StartDelay);
    OnInteractionStarted?.Invoke(this);

    return true;
  }

  /// <summary>
  /// The running check keeps a late Invoke from restarting a conversation that is already running.
  /// The story is rewound, when configured, before StoryStateController receives it. The faces are
  /// aimed using the camera of the first upcoming line, so both steps see the starting position.
  /// </summary>
  private void StartConversationPrivate()
  {
    if (!conversationIsRunning)
    {
      conversationIsRunning = true;
      conversationStartPending = false;
      readyToContinue = true;
      breakAfterLine = false;
      if (conversationResetsOnStart)
        ResetConversation();
      Singleton<StoryStateController>.Instance.InitStory(story);
      LookAtEachOther(characterCameraMap, GetNextCam());
      if (setWwiseSFXStateOnStart)
        SoundEffects.PlayEvent("Set_State_SFX_Conversation", gameObject);
    }
  }

  /// <summary>
  /// Gets the first camera encountered in the first nonempty line of ink
  /// </summary>
  private Camera GetNextCam()
  {
    Camera cam = null;

    if (!story)
    {
      Debug.LogErrorFormat("{0} no story!", name);
      return cam;
    }

    // Returns null when nothing is left to read, when the peeked line has no tags, or when its
    // camera tag is not in cameraMap. The snapshot is restored afterwards, so the story position
    // is left unchanged.
    if (!story.canContinue) return cam;

    // peek.
    // Check what the next thing to say is, and get its camera.
    StoryState storyState = story.StateSnapshot();

    ConversationNode node = new ConversationNode(this);

    var line = story.Continue();
    if (InkStoryParser.ParseTags(story, line, characterCameraMap, this.gameObject, ref node))
    {
      if (node.utterance != null)
      {
        cam = CameraLookup(node.utterance.cameraMapping, cameraMap);
      }
    }
    story.RestoreStateSnapshot(storyState);

    return cam;
  }

  /// <summary>
  /// Shared by the space-key skip and choice selection: it cancels the text timer, silences the
  /// current line and lets Update read the next line on the next frame.
  /// </summary>
  private void ContinueConversation()
  {
    testUseTimer = false;
    StopLastLine();
    readyToContinue = true;
  }

  /// <summary>
  /// Rewinds only the Ink state and the read gate; a running conversation stays running and reads
  /// from the start on the next frame.
  /// </summary>
  public void ResetConversation()
  {
    testUseTimer = false;
    StopLastLine();

    readyToContinue = true;
    if (story)
    {
      story.ResetState();
    }
  }

  /// <summary>
  /// Invoked when another conversation in the ConversationGroup starts.
  /// </summary>
  /// <returns>False if the conversation refuses to be interrupted.</returns>
  public bool EndGroupConversation()
  {
    if (!conversationIsRunning)
      return true;
    if (!interruptableByConversationGroup)
      return false;
    EndConversation();
    return true;
  }

  /// <summary>
  /// Shuts down at once but raises OnInteractionEnded only after the fade. With fades on, the delay
  /// is 0.2 + 0.2 = 0.4 s; otherwise it is 0 and the event comes through Invoke on a later frame.
  /// </summary>
  public void EndConversation()
  {
    if (!conversationIsRunning) return;
    var delay = 0f;
    if (useFadeoutOnEnd)
    {
      delay = fadeTime + halfBlackoutTime;
      DoFadeOut();
    }
    CloseDownConversation();
    Invoke("TerminateAndEnd", delay);
  }

  /// <summary>
  /// Finds all of the conversations in the conversation group that I belong to,
  /// and issues a stop command - thus enforcing conversational exclusivity within the group.
  /// </summary>
  /// <returns>False if one of the other conversations in the group refuses to be interrupted.</returns>
  private bool EndConversationsInGroup()
  {
    var result = true;
    if (conversationGroup == null || conversationGroup.Items.Count < 1)
      return result;
    foreach (var item in conversationGroup.Items)
    {
      var interaction = item?.Interaction?.Get();
      var conversation = interaction as Conversation;
      if (conversation == null)
        conversation = (interaction as ScriptedInteraction)?.Conversation as Conversation;
      if (conversation != null)
      {
        if (conversation == this) continue;
        result &= conversation.EndGroupConversation();
      }
    }
    return result;
  }

  void TerminateAndEnd()
  {
    OnInteractionEnded?.Invoke(this);
  }

  /// <summary>
  /// Same shutdown as EndConversation, but raises OnInteractionExited. Update uses it when a line
  /// requests a break while story text remains, and OnTriggerExit uses it as well.
  /// </summary>
  public void ExitConversation()
  {
    if (!conversationIsRunning) return;
    var delay = 0f;
    if (useFadeoutOnEnd)
    {
      delay = fadeTime + halfBlackoutTime;
      DoFadeOut();
    }
    CloseDownConversation();
    Invoke("TerminateAndExit", delay);
  }

  void TerminateAndExit()
  {
    OnInteractionExited?.Invoke(this);
  }

  /// <summary>
  /// Shuts down without raising any interaction event, for termination requisites that end on their
  /// own.
  /// </summary>
  public void TerminateConversation()
  {
    if (!conversationIsRunning)
      return;

    if (useFadeoutOnEnd)
      DoFadeOut();

    CloseDownConversation();
  }

  /// <summary>
  /// The forced stop silences the line even when skipping is disallowed or the conversation runs in
  /// the background. Clearing conversationIsRunning and readyToContinue halts Update's reading. All
  /// faces stop looking at each other, and the HUD subtitle state is cleared.
  /// </summary>
  void CloseDownConversation()
  {
    StopLastLine(true);
    conversationIsRunning = false;
    readyToContinue = false;
    Singleton<StoryStateController>.Instance.DeinitStory(story);
    StopLookingAtEachOther(characterCameraMap);
    HUD hud = Singleton<HUD>.Instance;
    if (!backgroundConversation && applyConversationHUDState)
      hud.OnStandaloneConversationEnded(this);

    hud.RemoveSubtitleSource(this);
    hud.HideSubtitles();
    hud.SetSubtitleText(string.Empty);
    if (setWwiseSFXStateOnEnd)
      SoundEffects.PlayEvent("Set_State_SFX_Gameplay", gameObject);
  }

  /// <summary>
  /// Shows the line as "Character: text" and passes this conversation as the subtitle source.
  /// </summary>
  void ShowSubtitle(Subtitle subtitle)
  {
    HUD hud = Singleton<HUD>.Instance;
    hud.SetSubtitleText(subtitle.subtitleCharacter + ": " + subtitle.subtitle, this);
    hud.ShowSubtitles();
  }

  /// <summary>
  /// The HUD has three choice slots. Slots without a choice are hidden, and choices past the third
  /// are not shown, although the number keys in Update can still select them. The lead line repeats
  /// the node's own subtitle above the choices.
  /// </summary>
  void ShowDialogueChoice(ConversationNode node)
  {
    if (LastDisplayedConversationChoice != node)
    {
      LastDisplayedConversationChoice = node;
      var conversation = Singleton<HUD>.Instance;
      conversation.HideSubtitles();
      conversation.SetSubtitleText(string.Empty);
      conversation.SetSubtitleSource(this);
      conversation.ShowDialogueChoiceLeadLineText(false);
      conversation.SetDialogueChoiceLeadLineText(node.subtitle.subtitleCharacter + ": " + node.subtitle.subtitle);
      if (node.choices.Count > 0)
      {
        conversation.SetDialogueChoice1Text(node.choices[0].subtitle);
      }
      else
      {
        conversation.HideDialogueChoice(0);
      }
      if (node.choices.Count > 1)
      {
        conversation.SetDialogueChoice2Text(node.choices[1].subtitle);
      }
      else
      {
        conversation.HideDialogueChoice(1);
      }
      if (node.choices.Count > 2)
      {
        conversation.SetDialogueChoice3Text(node.choices[2].subtitle);
      }
      else
      {
        conversation.HideDialogueChoice(2);
      }
      conversation.RegisterConversationForDialogueChoiceResponse(this);
      conversation.ShowDialogueChoices();
    }
  }


  /// <summary>
  /// Called when a dialogue choice has been selected.
  /// </summary>
  public void ConversationChoiceSelected(int selectedOption)
  {
    story.ChooseChoiceIndex(selectedOption);

    ContinueConversation();

    var conversation = Singleton<HUD>.Instance;
    conversation.HideDialogueChoices();
    conversation.RegisterConversationForDialogueChoiceResponse(null);
  }

  #endregion // Public Interface

  /// <summary>
  /// Posts the voice event first so that eventID is set, then starts lip sync and moves the camera.
  /// The conversation's own GameObject is the fallback emitter when the utterance has none.
  /// </summary>
  public static void PlayLine(ConversationNode node, ref CameraDirector cameraDirector, Dictionary<string, SpeakerCameraMapping> characterCameraMap, Dictionary<string, Camera> cameraMap, bool isBackgroundConversation)
  {
    PlayEvent(ref node.utterance, node.conversation.gameObject);

    // play event on node
    // start relevant lipsync and animations.

    PlayLipSync(node);

    // position camera on pov/target      
    FocusCamera(node, ref cameraDirector, characterCameraMap, cameraMap, isBackgroundConversation);

  }

  #region Lip Sync & Camera Focus

  static void PlayLipSync(ConversationNode node)
  {
    PlayLipSync(node.gameObject, node.utterance);
  }

  /// <summary>
  /// "nowwise" lines have no audio, so no lip sync is played. Otherwise the first five characters
  /// are dropped to form the Resources path, assuming a "Play_" prefix, so "Play_Intro_01" loads
  /// "Intro_01". Nothing plays when the speaker has no FaceDriver.
  /// </summary>
  public static void PlayLipSync(GameObject speaker, AudioProxy utterance)
  {
    if (utterance.eventName == "nowwise")
      return;
    // play lipsync preprepared json file is found for this event
    // parse event name tail off Play_ to get the resource file
    if (utterance == null)
    {
      Debug.LogError("Attempting to play lipsync with no utterance!");
      return;
    }
    FaceDriver fd = speaker ? speaker.GetComponent<FaceDriver>() : null;
    if (fd)
    {
      string stripPlayFromTheEventName = "Play_";
      string resourcePath = utterance.eventName.Substring(stripPlayFromTheEventName.Length, utterance.eventName.Length - stripPlayFromTheEventName.Length);
      TextAsset jsonFile = Resources.Load(resourcePath) as TextAsset;
      if (jsonFile != null)
      {
        fd.Play(utterance, jsonFile);
      }
      else
      {
        Debug.LogError("Failed to load lipsync file for '" + resourcePath + "' on '" + utterance.character + "'", speaker);
      }
    }
  }

  /// <summary>
  /// Returns null when the tag is not in the map.
  /// </summary>
  private static Camera CameraLookup(string tag, Dictionary<string, Camera> camMap)
  {
    Camera cam = null;
    camMap.TryGetValue(tag, out cam);
    return cam;
  }

  // "refocus":
  // - true for normal talking, where the subject of focus should change. 
  // - false for skip lines, which should not cause a change in focus.
  private static void FocusCamera(ConversationNode node, ref CameraDirector cameraDirector, Dictionary<string, SpeakerCameraMapping> characterCameraMap, Dictionary<string, Camera> cameraMap, bool isBackgroundConversation, bool refocus = true)
  {
    // Taken by ref so the director found here is cached in the caller's field for later calls.
    if (cameraDirector == null)
    {
      cameraDirector = CameraDirector.director;
      if (cameraDirector == null)
        return;
    }

    if (node.utterance == null)
    {
      Debug.LogError("Attempting to focus camera on with no utterance to contain a reference!");
      return;
    }

    // We want to initially focus on the speaking character
    GameObject focus = node.utterance.speaker;

    // Check for an override by cameratag
    Camera camera = null;
    if (!string.IsNullOrEmpty(node.utterance.cameraMapping))
    {
      camera = cameraDirector.GetCamera(node.utterance.cameraMapping);
    }

    if (characterCameraMap.TryGetValue(node.utterance.character, out SpeakerCameraMapping value))
    {

      if (!camera)
      {
        camera = CameraLookup(node.utterance.cameraMapping, cameraMap);
      }

      GameObject speaker = node.utterance.speaker;
      if (speaker)
      {
        ConversationFace face = value.characterComp?.Face;
        if (face)
        {
          // Just use the active camera now, since maps can get polluted between scenes.
          if (!camera)
          {
            camera = cameraDirector.activeCamera;
          }

          if (!camera)
          {
            camera = Camera.main;
          }

          Vector3 cameraPos = camera ? camera.transform.position : Vector3.zero;

          // find closest "eyes" on the character
          var src = face.ClosesetEyeToPoint(cameraPos);

          if (src)
          {
            focus = src.gameObject;
          }

          LookAtSpeaker(characterCameraMap, face, focus);
        }
      }
    }

    if (camera && (!isBackgroundConversation))
    {
      // With refocus false, as for "skip" lines, the camera switches but receives no focus target.
      cameraDirector.SetActiveCamera(camera, refocus ? focus : null);
    }
  }

  /// <summary>
  /// The idea is that if we are doing an over the shoulder shot, we need to emphasise that characters are talking to each other.
  /// </summary>
  private static void LookAtEachOther(Dictionary<string, SpeakerCameraMapping> characterCameraMap, Camera camera)
  {
    if ((characterCameraMap == null) || (characterCameraMap.Values == null) || (characterCameraMap.Values.Count < 2)) return;
    var cams = characterCameraMap.Values.ToList();
    var mainCharacterCam = cams.FirstOrDefault();
    ConversationFace mainCharacter = mainCharacterCam.characterComp?.Face;
    if (!mainCharacter) return;
    if (!camera) camera = mainCharacterCam.camera;
    if (!camera) camera = CameraDirector.director?.activeCamera;
    if (!camera) camera = Camera.main;
    Vector3 cameraPos = camera ? camera.transform.position : Vector3.zero;
    var mainCharacterFocus = mainCharacter.ClosesetEyeToPoint(cameraPos);
    LookAtTargetType mainCharacterType = mainCharacter.LookAtType;
    LookAtTargetType mainCharacterDefualtType = mainCharacterCam.LookAtTargets;

    var index = -1;
    foreach (var cam in cams)
    {
      index++;
      if (index == 0) continue;
      var character = cam.characterComp?.Face;
      if (!character) continue;
      var focus = mainCharacterFocus;
      var focusType = cam.LookAtTargets;
      if (!mainCharacter.IsValidLookAtTarget(focusType))
      {
        foreach (var cam2 in cams)
        {
          var character2 = cam2.characterComp?.Face;
          if (!character2) continue;
          if (character2 == character) continue;
          if (character2.IsValidLookAtTarget(focusType))
          {
            focus = character2.ClosesetEyeToPoint(cameraPos);
          }
        }
      }
      if (ConversationFace.IsFocusInView(cam.characterComp.transform, focus))
      {
        character.lookAt = focus;
      }
      if (!mainCharacter.lookAt)
      {
        if (character.IsValidLookAtTarget(mainCharacterDefualtType))
        {
          var focus2 = character.ClosesetEyeToPoint(cameraPos);
          if (ConversationFace.IsFocusInView(mainCharacterCam.characterComp.transform, focus2))
          {
            mainCharacter.lookAt = focus2;
          }
        }
      }
    }
  }

  /// <summary>
  /// Clears every mapped face's gaze; faces on mappings without a character component are skipped.
  /// </summary>
  private static void StopLookingAtEachOther(Dictionary<string, SpeakerCameraMapping> characterCameraMap)
  {
    foreach (var cam in characterCameraMap.Values)
    {
      if (!cam.characterComp || (!cam.characterComp.Face)) continue;
      cam.characterComp.Face.lookAt = null;
    }
  }

  /// <summary>
  /// Each mapped character, other than the speaker, whose LookAtTargets accept the speaker and who
  /// has the focus in view turns its face toward the focus.
  /// </summary>
  private static void LookAtSpeaker(Dictionary<string, SpeakerCameraMapping> characterCameraMap, ConversationFace speaker, GameObject focus)
  {
    // Others that are looking at the speaker.
    foreach (var cam in characterCameraMap.Values)
    {
      // Can they look at the speaker?
      if (!speaker.IsValidLookAtTarget(cam.LookAtTargets)) continue;

      if (!cam.speaker) continue;

      ConversationFace face = cam.characterComp.Face;

      if (!face) continue;

      if (face == speaker) continue;

      if (ConversationFace.IsFocusInView(cam.speaker.transform, focus.transform))
      {
        face.lookAt = focus.transform;
      }
    }
  }

  #endregion Lip Sync & Camera Focus

  /// <summary>
  /// Silences dialogue on the utterance's object, or on this object when it has none, only when
  /// skipping is allowed in a foreground conversation. The node is kept while choices are pending,
  /// because ShowDialogueChoice reads them from the last stored node.
  /// </summary>
  public void Stop(Utterance utterance)
  {
    if (utterances.Count > 0)
    {
      if (!backgroundConversation && allowSkipDialogue)
      {
        StopDialogueMaster(utterance.gameObject ? utterance.gameObject : gameObject);
      }
      if (story.currentChoices.Count <= 0)
      {
        utterances.Remove(utterance.node);
      }
    }
  }

  /// <summary>
  /// Parsed as (!backgroundConversation &amp;&amp; allowSkipDialogue) || forceStop, so forceStop
  /// silences the line under any settings.
  /// </summary>
  private void StopLastLine(bool forceStop = false)
  {
    if (utterances.Count > 0)
    {
      ConversationNode last = utterances.Last();
      if (!backgroundConversation && allowSkipDialogue || forceStop)
      {
        // stop wwise exec
        StopDialogueMaster(last.gameObject ? last.gameObject : gameObject);
      }
      if (story.currentChoices.Count <= 0)
      {
        utterances.Remove(last);
      }
    }
  }

  /// <summary>
  /// Together they give the 0.4 s wait before the end and exit events.
  /// </summary>
  private static float fadeTime = 0.2f;
  private static float halfBlackoutTime = 0.2f;

  /// <summary>
  /// Reached through Invoke after a line's delay; ignored if the conversation ended in the
  /// meantime.
  /// </summary>
  private void NextLine()
  {
    if (conversationIsRunning)
    {
      readyToContinue = true;
    }
  }

  /// <summary>
  /// Tell the speaker to Play an event based on the utterance
  /// </summary>
  public static void PlayEvent(ref Utterance utterance, GameObject altGameObject = null)
  {
    if (utterance != null)
    {
      utterance.eventID = PlayEvent(utterance, altGameObject);
    }
    if (utterance.eventID != 0)
    {
      // turn on animation that will play when the event ends.
      SetCharacterTalking(utterance.speaker, true, utterance.gesture, utterance.variant, utterance.feeling);
    }
  }

  /// <summary>
  /// Returns 0, with nothing posted, for "nowwise" lines and outside play mode. Otherwise it
  /// returns Wwise's playing ID, posted on the utterance's own object or else altGameObject, with
  /// the utterance's callback attached.
  /// </summary>
  public static uint PlayEvent(WwiseProxy utterance, GameObject altGameObject = null)
  {
    // dont play the voice
    if (utterance.eventName == "nowwise") return 0;

    // unity editor bug workaround.
    if (!Application.isPlaying) return 0;
    if (utterance == null) return 0;
    uint IDstop = AkSoundEngine.PostEvent(utterance.eventName, utterance.gameObject ? utterance.gameObject : altGameObject, 1048585, utterance.AkEventCallback, null);
    return IDstop;
  }

  /// <summary>
  /// Tells wwise to stop it's master dialogue bank event.
  /// </summary>
  /// <param name="conversationObject"></param>
  public static void StopDialogueMaster(GameObject conversationObject)
  {
    // unity editor bug workaround.
    if (!Application.isPlaying) return;
    uint result = AkSoundEngine.PostEvent("Stop_Dialogue_Master", conversationObject);
  }

  /// <summary>
  /// Stop the event.
  /// </summary>
  /// <param name="utterance"></param>
  public static void StopEvent(Utterance utterance)
  {
    AkEvent(utterance, AkActionOnEventType.AkActionOnEventType_Stop);
  }

  /// <summary>
  /// Pauses the event.
  /// </summary>
  /// <param name="utterance"></param>
  public static void PauseEvent(Utterance utterance)
  {
    AkEvent(utterance, AkActionOnEventType.AkActionOnEventType_Pause);
  }

  /// <summary>
  /// Resumes the event.
  /// </summary>
  /// <param name="utterance"></param>
  public static void ResumeEvent(Utterance utterance)
  {
    AkEvent(utterance, AkActionOnEventType.AkActionOnEventType_Resume);
  }

  /// <summary>
  /// Asks Wwise for the extrapolated position of the playing event and reports whether the query
  /// succeeded.
  /// </summary>
  public static bool GetSourcePlayPosition(WwiseProxy utterance, out int position)
  {
    bool extrap = true;
    AKRESULT result = AkSoundEngine.GetSourcePlayPosition(utterance.eventID, out position, extrap);
    return (result == AKRESULT.AK_Success);
  }

  /// <summary>
  /// The action fades over the utterance's fadeTime along a sine curve.
  /// </summary>
  private static void AkEvent(Utterance utterance, AkActionOnEventType eventType)
  {
    // unity editor bug workaround.
    if (!Application.isPlaying) return;
    AKRESULT result = AkSoundEngine.ExecuteActionOnEvent(utterance.eventID, eventType, utterance.speaker, utterance.fadeTime, AkCurveInterpolation.AkCurveInterpolation_Sine);
  }


  // Called from each utterance when it has finished.
  public void AkEventFinished(ConversationNode node)
  {
    ConversationNode last = null;
    if (utterances.Count > 0)
    {
      last = utterances.Last();
    }

    // turn off animation that plays at the end of the event.
    SetCharacterTalking(node.utterance.speaker, false);

    if (node == last)
    {
      Invoke("NextLine", node.utterance.delay);
    }
  }

  /// <summary>
  /// Animator parameter hashes are computed once and shared by all instances.
  /// </summary>
  private static int talkId = Animator.StringToHash("talk");
  private static int talkStopId = Animator.StringToHash("talk_stop");
  private static int talkingId = Animator.StringToHash("talking");
  private static int gestureId = Animator.StringToHash("gesture");
  private static int variantId = Animator.StringToHash("variant");
  private static int f_neutralId = Animator.StringToHash("f_neutral");

  /// <summary>
  /// Stopping ignores gesture, variant and feeling; the values passed here are placeholders.
  /// </summary>
  private static void SetCharacterTalking(GameObject speaker, bool talking)
  {
    SetCharacterTalking(speaker, talking, 0, 0, f_neutralId);
  }

  /// <summary>
  /// Ensures a Rigidbody that is kinematic, without gravity and with rotation frozen, adding one if
  /// the object has none.
  /// </summary>
  public void OnAwake()
  {
    Rigidbody rigidbody = GetComponent<Rigidbody>();
    if (!rigidbody)
      rigidbody = gameObject.AddComponent<Rigidbody>();
    if (rigidbody)
    {
      rigidbody.freezeRotation = true;
      rigidbody.useGravity = false;
      rigidbody.isKinematic = true;
    }
  }

  public void OnInitialise()
  {
  }

  /// <summary>
  /// Resolves the mappings, logs any mapping whose speaker did not resolve, then builds the maps.
  /// </summary>
  public void OnStart()
  {
    VerifyCameraArray();
    for(int i = 0; i < speakerCameraArray.Length; i++)
    {
      if(speakerCameraArray[i].speaker == null)
      {
        Debug.Log("Mapping for '"+speakerCameraArray[i].character+"' in Speaker Camera Array has a null Speaker reference!", this.gameObject);
      }
    }
    Reinit();
  }

  /// <summary>
  /// Each start hook starts the conversation only when startOn matches its own trigger kind, and
  /// returns whether the start was accepted.
  /// </summary>
  bool IInteraction.OnTargetReached(GameObject other)
  {
    if (conversationIsRunning) return false;
    if (startOn != InteractionTrigger.StartOnTargetReached) return false;
    return StartConversation();
  }

  bool IInteraction.OnTriggerEnter(GameObject other)
  {
    if (conversationIsRunning) return false;
    if (startOn != InteractionTrigger.StartOnTouch) return false;
    return StartConversation();
  }

  void IInteraction.OnTriggerExit(GameObject other)
  {
    ExitConversation();
  }

  bool IInteraction.OnUISelect()
  {
    if (conversationIsRunning) return false;
    if (startOn != InteractionTrigger.StartOnPush) return false;
    return StartConversation();
  }

  bool IInteraction.OnAutoStart()
  {
    if (conversationIsRunning) return false;
    if (startOn != InteractionTrigger.AutoStart) return false;
    return StartConversation();
  }

  /// <summary>
  /// This hook and OnCustomStart defer the check to InteractionHelpers.CheckStart instead of
  /// comparing startOn here.
  /// </summary>
  bool IInteraction.OnStartOnly()
  {
    var canStart = InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly);
    if (canStart) return StartConversation();
    return false;
  }

  bool IInteraction.OnCustomStart()
  {
    var canStart = InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart);
    if (canStart) return StartConversation();
    return false;
  }

  /// <summary>
  /// Aggregate starts count as CustomStart.
  /// </summary>
  void IInteraction.OnAggregateStart(IInteraction aggregate)
  {
    if (conversationIsRunning) return;
    if (startOn != InteractionTrigger.CustomStart) return;
    StartConversation();
  }

  /// <summary>
  /// Ending through an aggregate raises OnInteractionEnded, while a termination requisite closes
  /// down without raising any event.
  /// </summary>
  void IInteraction.OnAggregateEnd(IInteraction aggregate)
  {
    EndConversation();
  }

  void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
  {
    TerminateConversation();
  }

  /// <summary>
  /// Starting sets the gesture and variant integers, fires the feeling trigger and the talk
  /// trigger, and sets talking. Stopping fires talk_stop and clears talking. Speakers without an
  /// Animator are ignored.
  /// </summary>
  private static void SetCharacterTalking(GameObject speaker, bool talking, int gesture, int variant, int feelingId)
  {
    if (!speaker)
    {
      return;
    }
    Animator animator = speaker.GetComponent<Animator>();
    if (!animator)
    {
      return;
    }
    if (talking)
    {
      animator.SetInteger(gestureId, gesture);
      animator.SetInteger(variantId, variant);
      animator.SetTrigger(feelingId);
      animator.SetTrigger(talkId);
      animator.SetBool(talkingId, true);
    }
    else
    {
      animator.SetTrigger(talkStopId);
      animator.SetBool(talkingId, false);
    }
  }

  [SerializeField] private InteractionTrigger startOn = InteractionTrigger.CustomStart;
  [SerializeField] private bool allowSkipDialogue = true;

  [SerializeField] private bool applyConversationHUDState = true;
  [SerializeField] private bool setWwiseSFXStateOnStart = true;
  [SerializeField] private bool setWwiseSFXStateOnEnd = true;
  [SerializeField] private bool interruptableByConversationGroup = true;

  /// <summary>
  /// Ten keys map to choice indices 0 to 9 in this order.
  /// </summary>
  private KeyCode[] keys = new KeyCode[] {
      KeyCode.Alpha1,
      KeyCode.Alpha2,
      KeyCode.Alpha3,
      KeyCode.Alpha4,
      KeyCode.Alpha5,
      KeyCode.Alpha6,
      KeyCode.Alpha7,
      KeyCode.Alpha8,
      KeyCode.Alpha9,
      KeyCode.Alpha0,
    };

  InteractionTrigger IInteraction.TriggerType
  {
    get { return startOn; }
  }

  bool IInteraction.BlockingMovement
  {
    get { return conversationBlocksMovement; }
  }

  bool IInteraction.Active
  {
    // The conversation reports itself active in every state.
    get { return true; }
  }

  bool IInteraction.Running
  {
    get { return conversationIsRunning; }
  }

  Interaction IInteraction.Wrapper
  {
    get { return wrapper; }
    set { wrapper = value; }
  }

  public event InteractionStarted OnInteractionStarted;
  public event InteractionEnded OnInteractionEnded;
  public event InteractionExited OnInteractionExited;

  /// <summary>
  /// Writes the Ink state as JSON through SaveGame, using the data folder as the path.
  /// </summary>
  private static void SaveStory(Ink.Runtime.Story story)
  {
    var json = story.state.ToJson();
    var path = Application.dataPath;
    SaveGame.SaveData(json, path);
  }

  /// <summary>
  /// Leaves the story state unchanged when SaveGame returns no data.
  /// </summary>
  private void LoadStory(ref Ink.Runtime.Story story)
  {
    var path = Application.dataPath;
    var json = SaveGame.LoadData(path);
    if (json != null)
      story.state.LoadJson(json);
  }



  /// <summary>
  /// the time a line will take to play.  used if the line has no audio event.
  /// </summary>
  private float CalcClipLength(ConversationNode node)
  {
    var baseTime = 0f;

    int numberToExtend = 0;

    int len = node.subtitle.subtitle.Length;

    // number of commas
    numberToExtend = CountOccurranceInString(',', node.subtitle.subtitle);
    baseTime += 0.15f * numberToExtend;
    len -= numberToExtend;

    // number of full stops
    numberToExtend = CountOccurranceInString('.', node.subtitle.subtitle);
    baseTime += 0.25f * numberToExtend;
    len -= numberToExtend;

    // number of spaces
    numberToExtend = CountOccurranceInString(' ', node.subtitle.subtitle);
    baseTime += 0.1f * numberToExtend;
    len -= numberToExtend;

    //number of remaining chars
    baseTime += 0.05f * len;

    // delay
    baseTime += node.utterance.delay;

    return baseTime;
  }

  /// <summary>
  /// Searches again one position past each hit, so every occurrence is counted once; an empty
  /// string gives 0.
  /// </summary>
  private int CountOccurranceInString(char charToFind, string inString)
  {
    int strCount = 0;
    int charPointer = 0;
    while ((charPointer = inString.IndexOf(charToFind, charPointer)) != -1)
    {
      charPointer++;
      strCount++;
    }
    return strCount;
  }

  /// <summary>
  /// Trigger Sub-Conversations.
  /// </summary>
  /// <param name="triggerTag"></param>
  private void FireTrigger(string triggerTag)
  {
    if (string.IsNullOrEmpty(triggerTag)) return;
    triggerableMap.TryGetValue(triggerTag, out MonoBehaviour triggerable);
    if (triggerable != null)
    {
      ITriggerable[] triggers = triggerable.GetComponents<ITriggerable>();
      foreach (var item in triggers)
      {
        item.OnTrigger();
      }
    }
  }

  [SerializeField] private bool conversationBlocksMovement = false;
  [SerializeField] private bool conversationResetsOnStart = false;
  /// <summary>
  /// Background conversations ignore the skip key, leave the HUD conversation state and the camera
  /// alone, and silence their lines only when forced.
  /// </summary>
  [SerializeField] private bool backgroundConversation = false;
  [SerializeField] private InteractionCollectionSO conversationGroup;

  /// <summary>
  /// These flags drive Update: running enables it, pending blocks a second start during StartDelay,
  /// readyToContinue gates reading a line, and breakAfterLine comes from the last stored line.
  /// </summary>
  [SerializeField, HideInInspector] bool conversationIsRunning = false;
  [SerializeField, HideInInspector] bool conversationStartPending = false;
  [SerializeField, HideInInspector] bool readyToContinue = false;
  [SerializeField, HideInInspector] bool breakAfterLine = false;

  private bool useFadeoutOnStart;
  private bool useFadeoutOnEnd;

  /// <summary>
  /// Seconds before StartConversationPrivate and the optional fade-in run.
  /// </summary>
  [SerializeField] private float StartDelay = 0f;

  [SerializeField, HideInInspector] private Interaction wrapper;

  /// <summary>
  /// Set when a line posted no audio event; lineDuration is then the seconds left before Update
  /// continues.
  /// </summary>
  private bool testUseTimer = false;
  private float lineDuration;

}
}
