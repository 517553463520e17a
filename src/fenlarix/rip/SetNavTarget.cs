namespace fenlarix.rip
{
	using UnityEngine;

	/// <summary>
	/// Sends a character of the given entity type walking to a marker or transform, then ends after
	/// a short delay or once aggregates complete.
	/// </summary>
	[ExecuteInEditMode]
	public sealed class SetNavTarget : MonoBehaviour, IInteraction
	{
		public event InteractionStarted OnInteractionStarted;
		public event InteractionEnded OnInteractionEnded;
		public event InteractionExited OnInteractionExited { add { } remove { } } // not used currently

		[SerializeField]
		private EntitySO entity;

		[SerializeField]
		private MarkerSO targetMarker;
		[SerializeField]
		private Transform target;
		[SerializeField]
		private bool walkOnly = true;
		[SerializeField]
		private bool EndOnAggregateComplete;

		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;
		[SerializeField]
		[HideInInspector]
		private bool isRunning;

		[SerializeField]
		private InteractionTrigger triggerType = InteractionTrigger.AutoStart;

		public EntitySO Entity { get { return entity; } }

		public MarkerSO TargetMarker { get { return targetMarker; } }

		/// <summary>
		/// Resolves the marker instance lazily and caches it, because the marker object may not
		/// exist until later.
		/// </summary>
		public Transform Target
		{
			get
			{
				if (null == target && null != targetMarker && null != targetMarker.Instance)
					target = targetMarker.Instance.transform;
				return target;
			}
		}

		#region Unity Lifecycle
		private void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this);
		}
		#endregion

		public void OnAwake()
		{

		}

		public void OnInitialise()
		{

		}

		public void OnStart()
		{

		}

		/// <summary>
		/// Returns false while not running, before the target exists, or when no character or
		/// movement component is found, so the caller can retry.
		/// </summary>
		public bool SetTarget()
		{
			if (!isRunning)
				return false;

			// check if the target has been created yet
			if (!Target)
				return false;

			ActorList actorList = Singleton<ActorList>.Instance;
			Character character = actorList.GetCharacterOfType(entity);

			if (!character)
				return false;

			CharacterMovement charMovement = character.CharacterMovement;

			if (!charMovement)
				return false;

			// set nav targets
			bool success = charMovement.SetTargetPoint(Target, walkOnly);

			// that's all this node does
			if (!success)
				return false;

			// if we're not waiting for anything else to complete the aggregate, we can end now
			if (!EndOnAggregateComplete)
				// invoke rather than end now, because the node needs to return true before we can close it down
				Invoke("InteractionEnded", 0.16f); // 10 frames at 60fps

			return true;
		}

		private void InteractionEnded()
		{
			// check that all our aggregates are complete
			if (wrapper && EndOnAggregateComplete && !wrapper.AggregatesComplete)
				return;

			if (!isRunning)
				return;

			isRunning = false;

			if (OnInteractionEnded != null)
				this.OnInteractionEnded(this);
		}

		private bool StartInteraction()
		{
			isRunning = true;

			bool success = SetTarget();

			isRunning = success; // if false, node has failed, so we cancel running and will retry this (if trigger was Started_On_Start_Only, then it'll auto retry every frame)

			// didn't fail, Start interactions work best if this is after the things it starts
			if (isRunning && OnInteractionStarted != null)
			{
				this.OnInteractionStarted(this);
				// The second call is made after OnInteractionStarted handlers run, so the movement
				// target set here is the one that remains.
				SetTarget(); // re-apply in case OnInteractionStarted applied after the first Apply
			}

			return success;
		}

		#region IInteraction implementations
		Interaction IInteraction.Wrapper
		{
			get { return this.wrapper; }
			set { this.wrapper = value; }
		}

		InteractionTrigger IInteraction.TriggerType
		{
			get { return this.triggerType; }
		}

		bool IInteraction.BlockingMovement
		{
			get { return false; }
		}

		bool IInteraction.Active
		{
			get { return true; }
		}

		bool IInteraction.Running { get { return this.isRunning; } }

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
		
		void IInteraction.OnAggregateStart(IInteraction aggregate) { }

		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
			this.InteractionEnded();
		}

		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) { }
		#endregion

	}
}
