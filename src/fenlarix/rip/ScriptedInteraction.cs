/*
 * Runs a scripted scene for the interaction system. A start optionally fades to black, then after
 * a delay pins characters to animation sync points and optionally starts a conversation. The scene
 * ends when that conversation ends or exits, when aggregates finish, or on a short fallback timer.
 * Ending releases the syncs, moves characters to their post-sync points, restores the default
 * camera and fades back in. VerifyAnimSyncs fills the shared characterMap, and engaging or
 * releasing re-run it first. Two obsolete subclasses either finish from Update once termination
 * requisites and post-sync animations allow, or toggle scene objects around the base run.
 */
namespace fenlarix.rip
{
	using System.Collections.Generic;
	using UnityEngine;

	[ExecuteInEditMode]
	public class ScriptedInteraction : MonoBehaviour, IInteraction
	{
		public event InteractionStarted OnInteractionStarted;
		public event InteractionEnded OnInteractionEnded;
		public event InteractionExited OnInteractionExited;

		/// <summary>
		/// Fade length in seconds, used for both fade-out and fade-in.
		/// </summary>
		private static float fadeTime = 0.2f;
		private static float halfBlackoutTime = 0.2f;
		/// <summary>
		/// Static initialisers run in textual order, so this is computed from the two fields above:
		/// 0.2 + 0.2 = 0.4 seconds. That is the wait before Begin when fading on start, so the
		/// screen is black before characters are teleported.
		/// </summary>
		private static float startDelayFadeoutFactor = fadeTime + halfBlackoutTime;
		
		/// <summary>
		/// Set in OnStart when nothing else can end the scene. Begin then schedules
		/// EndInteractionAfterDelay 0.16 seconds later.
		/// </summary>
		private bool useInteractionEndDelayFallback = false;
		private readonly float interactionEndDelayFallback = 0.16f;

		[SerializeField]
		private bool allowInfiniteDuration = false;
		/// <summary>
		/// A fade happens only when this and the matching start or end flag are both true. For
		/// example, bookends true and useFadeoutOnStart false gives no start fade and a zero delay
		/// before Begin.
		/// </summary>
		[SerializeField]
		private bool useFadeoutBookends = false;
		[SerializeField]
		private bool useFadeoutOnStart = true;
		[SerializeField]
		private bool useFadeoutOnEnd = true;
		[SerializeField]
		private bool switchToMainCamOnEnd = true;

		/// <summary>
		/// If null at OnAwake, this is filled from a Conversation component on the same GameObject.
		/// Begin casts it with as to Conversation and calls it directly, so a value set here needs
		/// to be a Conversation.
		/// </summary>
		[SerializeField]
		protected IInteraction conversation;

		[SerializeField]
		protected InteractionTrigger startOn = InteractionTrigger.StartOnTouch;
		[SerializeField]
		protected List<AnimSyncObject> animsyncs = new List<AnimSyncObject>();
		[SerializeField]
		protected List<AnimSyncObject> postAnimSyncs = new List<AnimSyncObject>();

		[SerializeField]
		[HideInInspector]
		protected Interaction wrapper;

		/// <summary>
		/// Guards re-entry. StartInteraction refuses while this is true, and ending or closing down
		/// does nothing while it is false.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		protected bool isRunning = false;

		/// <summary>
		/// Reset on each start and set only when EndInteraction receives the conversation itself.
		/// With a conversation present, an aggregate end alone cannot close the scene.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		protected bool conversationEnded = false;

		// to improve performance
		protected Dictionary<GameObject, Character> characterMap = new Dictionary<GameObject, Character>();
		/// <summary>
		/// Keyed by marker, and the first sync for a marker wins. characterMap above is filled by
		/// VerifyAnimSyncs and keyed by character GameObject.
		/// </summary>
		protected Dictionary<Marker, AnimSyncObject> syncMap = new Dictionary<Marker, AnimSyncObject>();

		public List<AnimSyncObject> AnimSyncs { get { return animsyncs; } }

		public List<AnimSyncObject> PostAnimSyncs { get { return postAnimSyncs; } }

		public IInteraction Conversation { get { return conversation; } }

		#region Unity Lifecycle
		void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this);
		}

		/// <summary>
		/// Resolves the conversation before forwarding, so a Conversation component on this object
		/// is used when none was assigned.
		/// </summary>
		public virtual void OnAwake()
		{
			// get conversation via component, if not set manually
			if (conversation == null)
				conversation = this.gameObject.GetComponent<Conversation>();
			
			if (conversation != null)
				conversation.OnAwake();
		}

		public virtual void OnInitialise()
		{
			if (conversation != null)
				conversation.OnInitialise();
		}

		public virtual void OnStart()
		{
			// Only the main syncs are mapped by marker. Both lists are verified so that post-sync
			// characters also land in characterMap.
			InitSyncMap(animsyncs);
			VerifyAnimSyncs(animsyncs);
			VerifyAnimSyncs(postAnimSyncs);

			if (conversation != null)
				conversation.OnStart();

			// if allowInfiniteDuration is false, and this is not a conversation, and there's no aggregates or
			// termination requisites to give us a duration, then get ready to use a delay instead
			if (!this.allowInfiniteDuration && this.conversation == null
				&& this.wrapper.InteractionSo.Aggregates.Length == 0 && this.wrapper.InteractionSo.TerminationRequisites.Length == 0)
			{
				// Example: no conversation, zero aggregates, zero termination requisites and
				// infinite duration off. The scene then ends about 0.16 seconds after Begin. This
				// reads the wrapper, so the wrapper must exist before OnStart.
				this.useInteractionEndDelayFallback = true;
			}
		}
		#endregion

		#region Interaction Lifecyle
		/// <summary>
		/// Each sync with an entity gets the character GameObject that ActorList resolves for that
		/// type, and that character is recorded in characterMap. A sync whose entity resolves to
		/// nothing keeps its earlier character value. This runs again at engage and release, so
		/// characters that appear after OnStart are picked up then.
		/// </summary>
		protected void VerifyAnimSyncs(List<AnimSyncObject> syncList)
		{
			ActorList actorList = Singleton<ActorList>.Instance;
			
			for (int i = 0; i < syncList.Count; i++)
			{
				if (syncList[i].entity)
				{
					Character character = syncList[i].entity ? actorList.GetCharacterOfType(syncList[i].entity) : null;

					if (character)
					{
						AnimSyncObject newSyncObject = syncList[i];
						
						newSyncObject.character = character.gameObject;
						
						// The changed element is stored back by index, because a foreach variable
						// cannot be assigned.
						syncList[i] = newSyncObject;

						// Checked because verification repeats and several syncs can share one
						// character, and Dictionary.Add throws on a duplicate key.
						if(!characterMap.ContainsKey(character.gameObject))
							characterMap.Add(character.gameObject, character);
					}
				}
				else
				{
					Debug.LogWarning("ScriptedInteraction: an AnimSync has not specified a character type. If playing this scene as part of the game walkthrough " +
						"(rather than loading scene directly), this anim sync will have lost its target character. You should specify a CharacterType so a match can be found in the ActorList.");
				}
			}
		}

		protected void InitSyncMap(List<AnimSyncObject> syncs)
		{
			foreach (AnimSyncObject AnimSync in syncs)
			{
				var marker = AnimSync.marker;
				
				if (marker)
				{
					if (!syncMap.ContainsKey(marker))
						syncMap.Add(marker, AnimSync);
				}
			}
		}

		/// <summary>
		/// isRunning is set before the fade, so a second trigger during the 0.4-second delay is
		/// refused. OnInteractionStarted fires now, before Begin has engaged anything.
		/// </summary>
		protected virtual bool StartInteraction()
		{
			if (isRunning)
				return false;

			isRunning = true;
			conversationEnded = false;

			float delay = 0f;
			if (useFadeoutBookends && useFadeoutOnStart)
			{
				delay = startDelayFadeoutFactor;
				DoFade(true);
			}

			// Begin is called by name, so renaming it breaks this call without a compile error.
			Invoke("Begin", delay);

			if (this.OnInteractionStarted != null)
				this.OnInteractionStarted.Invoke(this);

			return true;
		}
		
		/// <summary>
		/// Syncs are engaged before the conversation starts. The conversation gets the same fade
		/// flags so it can match the bookends.
		/// </summary>
		private void Begin()
		{
			EngageAnimSyncs();

			if (conversation != null)
			{
				(conversation as Conversation).StartConversation(this.useFadeoutBookends && this.useFadeoutOnStart, this.useFadeoutBookends && this.useFadeoutOnEnd);
				// Exit is handled by ExitInteraction and end by EndInteraction. OnDestroy removes
				// both handlers.
				this.conversation.OnInteractionExited += ExitInteraction;
				this.conversation.OnInteractionEnded += EndInteraction;
			}

			if (this.useInteractionEndDelayFallback)
			{
				Invoke("EndInteractionAfterDelay", this.interactionEndDelayFallback);
			}
		}

		private void EndInteractionAfterDelay()
		{
			EndInteraction(null);
		}

		/// <summary>
		/// Called with the conversation, an aggregate, or null from the fallback timer. The gates
		/// run in order: the conversation has ended, the scene is running, and the wrapper's
		/// aggregates are complete. For example, if an aggregate ends first, conversationEnded is
		/// false and this returns; the conversation's own end later passes every gate.
		/// </summary>
		protected virtual void EndInteraction(IInteraction interaction)
		{
			// Removing a handler that was never added is a no-op for C# events, so any caller can
			// be passed here.
			if (interaction != null)
				interaction.OnInteractionEnded -= EndInteraction;
			
			if (conversation != null)
			{
				if (conversation == interaction)
					this.conversationEnded = true;

				if (!conversationEnded)
					return;
			}

			if (!isRunning)
				return;

			if (this.wrapper && !this.wrapper.AggregatesComplete)
				return;

			CloseDownInteraction();

			if (this.switchToMainCamOnEnd)
			{
				// Switch out of scripted cam.
				CameraDirector director = CameraDirector.director;

				if (director != null)
				{
					director.SetActiveCameraDefault();
				}
			}

			if (OnInteractionEnded != null)
			{
				OnInteractionEnded(this);
			}

			if (this.useFadeoutBookends && this.useFadeoutOnEnd)
			{
				DoFade(false);
			}

			// Cleared last because CloseDownInteraction checks isRunning. Clearing it earlier
			// would skip releasing the syncs.
			isRunning = false;
		}

		/// <summary>
		/// Does the same close-down as EndInteraction without the conversation or aggregate gates,
		/// and raises the exited event instead of the ended one.
		/// </summary>
		private void ExitInteraction(IInteraction interaction)
		{
			if (!isRunning)
				return;

			CloseDownInteraction();

			if (this.switchToMainCamOnEnd)
			{
				// Switch out of scripted cam.
				CameraDirector director = CameraDirector.director;

				if (director != null)
				{
					director.SetActiveCameraDefault();
				}
			}

			if (OnInteractionExited != null)
			{
				OnInteractionExited(this);
			}

			if (this.useFadeoutBookends && this.useFadeoutOnEnd)
			{
				DoFade(false);
			}

			isRunning = false;
		}

		/// <summary>
		/// Closes down without touching the camera, raising events or fading. isRunning is cleared
		/// only after close-down for the same reason as in EndInteraction.
		/// </summary>
		protected virtual void TerminateInteraction(IInteraction interaction)
		{
			if (interaction != null)
				interaction.OnInteractionEnded -= EndInteraction;

			CloseDownInteraction();
			isRunning = false;
		}

		/// <summary>
		/// Notifies the conversation through OnAggregateEnd before releasing the syncs.
		/// </summary>
		protected virtual void CloseDownInteraction()
		{
			if (!isRunning)
				return;

			if (conversation != null)
				conversation.OnAggregateEnd(this);

			ReleaseAnimSyncs();
		}
		
		private void DoFade(bool fadeToBlack)
		{
			if (fadeToBlack)
				Singleton<FadeOut>.Instance.TriggerFadeOut(fadeTime);
			else
				Singleton<FadeOut>.Instance.TriggerFadeIn(fadeTime);
		}

		/// <summary>
		/// Characters missing from characterMap are skipped. With locomotion, this sets the state
		/// parameter, can snap the animator, teleports, and blocks movement. Without locomotion, it
		/// teleports the transform directly and disables the agent.
		/// </summary>
		protected void EngageAnimSyncs()
		{
			VerifyAnimSyncs(animsyncs);

			foreach (AnimSyncObject AnimSync in animsyncs)
			{
				if (AnimSync.character)
				{
					Character character;

					if (!characterMap.TryGetValue(AnimSync.character, out character))
						continue;

					SubscribeToMarkerChange(AnimSync);

					CharacterMovement charMovement = character.CharacterMovement;

					if (charMovement && AnimSync.blocksMovement)
						charMovement.InteractionTargetReached();

					LocomotionSimpleAgent loco = character.Locomotion;

					if (loco)
					{
						// set animation state
						if (AnimSync.animState != string.Empty)
						{
							loco.SetParam(AnimSync.animState, true);

							// A CrossFade with zero duration jumps straight to the state with the
							// same name as the parameter, skipping the blended transition.
							if (!AnimSync.animateTransitions)
							{
								var anim = character.Animator;
								anim?.CrossFade(AnimSync.animState, 0f);
							}
						}

						// teleport to sync game object transform
						if (AnimSync.Sync)
						{
							Vector3 position = AnimSync.Sync.transform.position;
							Quaternion rotation = AnimSync.Sync.transform.rotation;
							loco.Teleport(position, rotation);
						}

						// set flag
						if (AnimSync.blocksMovement)
						{
							loco.MovementBlocked = true;
							character.EnableAgent(false);
						}
					}
					else
					{
						// teleport to sync game object transform
						if (AnimSync.Sync)
						{
							Vector3 position = AnimSync.Sync.transform.position;
							Quaternion rotation = AnimSync.Sync.transform.rotation;
							LocomotionSimpleAgent.Teleport(position, rotation, character.transform);
						}

						if (AnimSync.blocksMovement)
						{
							character.EnableAgent(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Undoes each engage step: clears the state parameter, unblocks movement and re-enables
		/// the agent. Post syncs are handled afterwards, so characters leave at their post-sync
		/// transforms.
		/// </summary>
		protected void ReleaseAnimSyncs()
		{
			VerifyAnimSyncs(postAnimSyncs);

			foreach (AnimSyncObject AnimSync in animsyncs)
			{
				// unsubscribe to marker event to stop the target from being changed
				UnsubscribeToMarkerChange(AnimSync);

				// reset animation state
				if (AnimSync.character)
				{
					Character character;

					if (!characterMap.TryGetValue(AnimSync.character, out character))
						continue;

					LocomotionSimpleAgent loco = character.Locomotion;

					if (!loco)
					{
						if (AnimSync.blocksMovement)
							character.EnableAgent(true);
						continue;
					}

					if (AnimSync.animState != string.Empty)
						loco.SetParam(AnimSync.animState, false);

					// reset flag
					if (AnimSync.blocksMovement)
					{
						loco.MovementBlocked = false;
						character.EnableAgent(true);
					}
				}
			}

			// Post syncs move only characters that have locomotion and a Sync object. Anim state
			// and movement flags are not used here.
			foreach (AnimSyncObject AnimSync in postAnimSyncs)
			{
				Character character;

				if (!AnimSync.character)
					continue;

				if (!characterMap.TryGetValue(AnimSync.character, out character))
					continue;

				if (!AnimSync.Sync)
					continue;

				Vector3 position = AnimSync.Sync.transform.position;
				Quaternion rotation = AnimSync.Sync.transform.rotation;

				LocomotionSimpleAgent loco = character.Locomotion;

				if (loco)
					loco.Teleport(position, rotation);
			}
		}

		/// <summary>
		/// Raises the ended event with no gates or cleanup. The one-shot subclass calls it after
		/// its own release.
		/// </summary>
		protected void End()
		{
			if (OnInteractionEnded != null)
				OnInteractionEnded(this);
		}
		#endregion

		#region Subscriptions to sync marker events
		private void SubscribeToMarkerChange(AnimSyncObject sync)
		{
		}

		private void UnsubscribeToMarkerChange(AnimSyncObject sync)
		{
		}
		
		private void MarkerChanged(Marker marker)
		{
		}
		#endregion

		private void OnDestroy()
		{
			if (this.conversation != null)
			{
				this.conversation.OnInteractionEnded -= EndInteraction;
				this.conversation.OnInteractionExited -= ExitInteraction;
			}
		}

		#region IInteraction implementations
		Interaction IInteraction.Wrapper
		{
			get { return this.wrapper; }
			set { this.wrapper = value; }
		}

		public InteractionTrigger TriggerType
		{
			get { return startOn; }
		}

		bool IInteraction.BlockingMovement
		{
			get { return false; }
		}

		bool IInteraction.Active
		{
			get { return true; }
		}

		bool IInteraction.Running
		{
			get { return isRunning; }
		}

		/// <summary>
		/// Each entry point starts only when CheckStart accepts its trigger kind, and returns
		/// StartInteraction's result.
		/// </summary>
		bool IInteraction.OnTargetReached(GameObject other)
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTargetReached))
				return StartInteraction();
			return false;
		}

		bool IInteraction.OnTriggerEnter(GameObject other)
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnTouch))
				return StartInteraction();
			return false;
		}

		void IInteraction.OnTriggerExit(GameObject other) { }

		bool IInteraction.OnUISelect()
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnUI))
				return StartInteraction();
			return false;
		}

		bool IInteraction.OnAutoStart()
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.AutoStart))
				return StartInteraction();
			return false;
		}

		bool IInteraction.OnStartOnly()
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
				return StartInteraction();
			return false;
		}

		bool IInteraction.OnCustomStart()
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
				return StartInteraction();
			return false;
		}

		void IInteraction.OnAggregateStart(IInteraction aggregate)
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
				this.StartInteraction();
		}

		/// <summary>
		/// The aggregate is passed on so EndInteraction unsubscribes it and, when there is a
		/// conversation, waits for it.
		/// </summary>
		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
			this.EndInteraction(aggregate);
		}

		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
			this.TerminateInteraction(terminationRequisite);
		}
		#endregion
	}

	[System.Obsolete("Use ScriptedInteraction with a short delay instead.")]
	public sealed class ScriptedInteraction_OneShot : ScriptedInteraction
	{
		/// <summary>
		/// started is cleared only in OnAwake, so each awake allows one start. releasing marks that
		/// the syncs were let go while waiting for post syncs.
		/// </summary>
		private bool started, releasing;

		private void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this);
		}

		public override void OnAwake()
		{
			base.OnAwake();

			this.started = false;
			this.releasing = false;
		}

		public override void OnInitialise()
		{
			base.OnInitialise();
		}

		public override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// Example: requisites are met on a frame, so the syncs are released and releasing is set.
		/// On that frame and later ones, every post-sync character whose animator is active must
		/// have endAnimState as its current layer-0 state. Any that do not delay completion to a
		/// later frame.
		/// </summary>
		private void Update()
		{
			bool terminationRequisitesMet = this.isRunning && wrapper.TerminationRequisitesMet;

			if (terminationRequisitesMet && !this.releasing)
			{
				// release anim syncs so that animation can blend out as we hold
				// for the post sync to play out (this can help with keeping animation quality cleaner)
				ReleaseAnimSyncs();
				this.releasing = true;
			}

			// hold off finishing until post syncs have played out
			if (terminationRequisitesMet && this.releasing)
			{
				// check if any post sync animations are still playing at their first frame - if so, wait
				// this is to defer the scene until post animations finish before completing (otherwise one frame
				// would be played out in the start state)
				foreach (AnimSyncObject postSync in postAnimSyncs)
				{
					if (!postSync.character)
						continue;

					Character character;

					if (!this.characterMap.TryGetValue(postSync.character, out character))
						continue;

					Animator animator = character.Animator;

					if (animator && animator.isActiveAndEnabled && !animator.GetCurrentAnimatorStateInfo(0).IsName(postSync.endAnimState))
							terminationRequisitesMet = false;
				}
			}

			if (terminationRequisitesMet)
				CompleteScriptedInteraction();
		}

		/// <summary>
		/// Skips fades, the conversation and the fallback timer, and only engages the syncs.
		/// Completion comes from Update.
		/// </summary>
		override protected bool StartInteraction()
		{
			if (started || isRunning)
				return false;

			this.started = true;
			this.isRunning = true;
			
			EngageAnimSyncs();

			return true;
		}

		/// <summary>
		/// Ending is driven by Update, so this only detaches from the caller.
		/// </summary>
		override protected void EndInteraction(IInteraction interaction)
		{
			interaction.OnInteractionEnded -= EndInteraction;
		}

		private void CompleteScriptedInteraction()
		{
			ReleaseAnimSyncs();

			End();
			isRunning = false;
		}
	}

	[System.Obsolete("Use ScriptedInteraction and EnableDisableObject triggerable instead.")]
	public sealed class ScriptedInteraction_TenBells_MaryDulac : ScriptedInteraction
	{
		public GameObject mary;
		public GameObject barman;
		public GameObject pegleg;

		public override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// The base result is discarded, so objects are hidden and true is returned even when the
		/// base refused an already running scene.
		/// </summary>
		protected override bool StartInteraction()
		{
			base.StartInteraction();

			if (barman != null)
				barman.SetActive(false);

			if (pegleg)
				pegleg.SetActive(false);

			return true;
		}

		/// <summary>
		/// Mary is hidden and the others are restored only once the base has ended the interaction.
		/// </summary>
		protected override void EndInteraction(IInteraction interaction)
		{
			// Objects are toggled only when the base actually ended the scene. For example, if the
			// conversation has not ended, the base returns with isRunning still true and nothing
			// changes.
			bool wasRunning = isRunning;

			base.EndInteraction(interaction);

			if (!wasRunning || isRunning)
				return;

			if (mary)
				mary.SetActive(false);

			if (barman != null)
				barman.SetActive(true);

			if (pegleg)
				pegleg.SetActive(true);
		}
	}
}
