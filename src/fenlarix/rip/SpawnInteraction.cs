/*
 * Activates a spawn point when a trigger fires. The spawn point comes from the component or from a
 * collection. The interaction then ends itself a frame's time later. A count of completed runs
 * since load decides whether it may start again.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	[ExecuteInEditMode]
	public sealed class SpawnInteraction : MonoBehaviour, IInteraction
	{
		public event InteractionStarted OnInteractionStarted;
		public event InteractionEnded OnInteractionEnded;
		public event InteractionExited OnInteractionExited { add { } remove { } } // not used currently

		[SerializeField]
		private SpawnPointCollectionSO collection;

		/// <summary>
		/// May be left empty. Spawn fills it once from the collection and keeps that value.
		/// </summary>
		[SerializeField, ShowInInspector]
		private SpawnPoint spawnPoint;

		[SerializeField]
		private InteractionTrigger startOn = InteractionTrigger.AutoStart;
		[SerializeField]
		private bool runOncePerLoad = true;

		[SerializeField]
		[HideInInspector]
		private bool isRunning;
		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;
		/// <summary>
		/// Incremented on each completed end and never reset by this class.
		/// </summary>
		private int completeThisLoad; // use this to check if we've run This Load, incase we need to have it re-run on respawn etc

		/// <summary>
		/// The &amp;&amp; binds tighter than the ||. This is true before the first completion, or
		/// when the trigger is not StartOnStartOnly and runOncePerLoad is off. Example:
		/// StartOnStartOnly after one completion gives false.
		/// </summary>
		public bool RunAgainThisLoad { get { return (startOn != InteractionTrigger.StartOnStartOnly && runOncePerLoad == false || this.completeThisLoad < 1); } }
		
		#region Unity Lifecycle
		private void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this);
		}
		#endregion

		#region IInteraction implementations
		Interaction IInteraction.Wrapper
		{
			get { return this.wrapper; }
			set { this.wrapper = value; }
		}

		InteractionTrigger IInteraction.TriggerType
		{
			get { return this.startOn; }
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

		void IInteraction.OnAggregateEnd(IInteraction aggregate) { }

		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) { }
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
		/// The started event fires before Spawn, so listeners run before the spawn point is
		/// activated.
		/// </summary>
		private bool StartInteraction()
		{
			if (!RunAgainThisLoad)
				return false;

			if (isRunning)
				return false;

			isRunning = true;

			if (OnInteractionStarted != null)
				this.OnInteractionStarted(this);

			Spawn();
			return true;
		}

		/// <summary>
		/// Returning here leaves isRunning true until a later call passes both gates.
		/// </summary>
		private void InteractionEnded()
		{
			// check that all our aggregates are complete
			if (wrapper && !wrapper.AggregatesComplete)
				return;

			if (!isRunning)
				return;

			isRunning = false;

			this.completeThisLoad++;

			if (OnInteractionEnded != null)
				this.OnInteractionEnded(this);
		}

		private void Spawn()
		{
			if (!isRunning)
				return;

			// If neither source yields a spawn point, no end is scheduled and isRunning stays
			// true, so later starts are refused.
			if (!spawnPoint && collection)
				spawnPoint = collection.SpawnPoint;

			if (!spawnPoint)
				return;

			Debug.LogFormat("SpawnInteraction '{0}' is activating spawnPoint {1}.", this.transform.gameObject.name, spawnPoint.name);
			spawnPoint.SummonEntities();

			// InteractionEnded is invoked by name, 0.016 seconds later.
			Invoke("InteractionEnded", 0.016f); // slight delay until next frame based off target frame rate to ensure interaction returns true and exits property before ending
		}
	}
}
