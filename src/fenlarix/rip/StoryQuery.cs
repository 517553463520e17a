/*
 * Evaluates a story variable when triggered. A short delay after starting, it asks
 * StoryStateController to compare a named parameter against either an int or a string. It then
 * custom-starts the success or failure interaction and raises its ended event. A termination
 * requisite ending cancels the pending evaluation.
 */
namespace fenlarix.rip
{
	using UnityEngine;

	[ExecuteInEditMode]
	public sealed class StoryQuery : MonoBehaviour, IInteraction
	{
		private enum ComparisonType
		{
			AsInt,
			AsString,
		}

		public event InteractionStarted OnInteractionStarted;
		public event InteractionEnded OnInteractionEnded;
		public event InteractionExited OnInteractionExited { add { } remove { } }

		/// <summary>
		/// Delay in seconds between start and the query.
		/// </summary>
		private float interactionEndDelay = 0.01f;

		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;

		[SerializeField]
		private StoryStateController.QueryType queryType;

		[SerializeField]
		private string queryParameter = string.Empty;

		[SerializeField]
		private int comparisonInt;

		[SerializeField]
		private string comparisonString = string.Empty;

		[SerializeField]
		private ComparisonType comparisonType;

		[SerializeField]
		private DebugForceStoryQueryResult DebugStoryQueryResult;

		[SerializeField]
		private InteractionTrigger startOn = InteractionTrigger.AutoStart;

		[SerializeField]
		private InteractionSO succeeded;

		[SerializeField]
		private InteractionSO failed;

		[SerializeField]
		[HideInInspector]
		private bool isRunning;

		#region getters
		public string QueryParameter { get { return queryParameter; } }
		#endregion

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
		/// There is no running check. A repeated start schedules another query, which finds
		/// isRunning false once the first has finished and then does nothing. The end is scheduled
		/// before the started event, and the result is always true.
		/// </summary>
		private bool StartInteraction()
		{
			isRunning = true;

			Invoke("InteractionEnded", interactionEndDelay);

			if (OnInteractionStarted != null)
				this.OnInteractionStarted(this);

			return isRunning;
		}

		/// <summary>
		/// The query runs only after aggregates are complete and while running. isRunning is
		/// cleared after the chosen branch is started, and before the ended event is raised.
		/// </summary>
		private void InteractionEnded()
		{
			// check that all our aggregates are complete
			if (wrapper && !wrapper.AggregatesComplete)
				return;

			if (!isRunning)
				return;

			if (QueryStoryState())
			{
				// A branch left unassigned is skipped, but the interaction still ends.
				if (succeeded != null)
					InteractionHelpers.TryCustomStart(succeeded);
			}
			else
			{
				if (failed != null)
					InteractionHelpers.TryCustomStart(failed);
			}

			isRunning = false;

			if (OnInteractionEnded != null)
				this.OnInteractionEnded(this);
		}

		/// <summary>
		/// Clears running without raising ended, so a pending InteractionEnded then skips the
		/// query.
		/// </summary>
		private void InteractionTerminated()
		{
			isRunning = false;
		}
	
		private bool QueryStoryState()
		{
			bool result = false;

			StoryStateController storyStateController = Singleton<StoryStateController>.Instance;

			switch (this.comparisonType)
			{
				// The default label shares the AsInt branch, so any value outside the enum is
				// compared as an int.
				default:
				case ComparisonType.AsInt:
					result = storyStateController.QueryVariableState<int>(queryParameter, queryType, comparisonInt);
					break;
				case ComparisonType.AsString:
					result = storyStateController.QueryVariableState<string>(queryParameter, queryType, comparisonString);
					break;

			}

			return result;
		}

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

		void IInteraction.OnAggregateStart(IInteraction aggregate)
		{
			// Aggregate starts are gated by the CustomStart trigger, and the result is ignored.
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
				this.StartInteraction();
		}

		/// <summary>
		/// Called when aggregates are complete, the interaction then decides if it's complete if it has no termination requisites,
		/// or halts until the termination requisites are met/triggered.
		/// </summary>
		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
			this.InteractionEnded();
		}

		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
			InteractionTerminated();
		}
		#endregion

	}
}
