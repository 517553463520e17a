/*
 * An IInteraction component that only tracks a running flag. Awake creates its wrapper through the
 * helper. A start request that passes the helper's check for its trigger type sets the flag and
 * raises the started event. Ending a termination requisite clears the flag. Handlers added to the
 * exited event are discarded, so the wrapper's delayed re-check never runs from here.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace fenlarix.rip
{
	public class InteractionSequence : MonoBehaviour, IInteraction
	{
		private void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this);
		}

		public void OnAwake()
		{
		}

		public void OnInitialise()
		{
		}

		public void OnStart()
		{
		}

		private bool InteractionStarted()
		{
			_isRunning = true;
			OnInteractionStarted?.Invoke(this);
			return true;
		}

		private bool RestartSequence()
		{
			return true;
		}

		#region IInteraction

		public event InteractionStarted OnInteractionStarted;
		public event InteractionEnded OnInteractionEnded;
		public event InteractionExited OnInteractionExited { add { } remove { } }

		/// <summary>
		/// Assigned by the wrapper's Get, which writes itself here on every call.
		/// </summary>
		Interaction IInteraction.Wrapper { get => wrapper; set => wrapper = value; }
		InteractionTrigger IInteraction.TriggerType => startOn;
		bool IInteraction.BlockingMovement => false;
		/// <summary>
		/// Always reports active, leaving every gating decision to the wrapper's dependency checks.
		/// </summary>
		bool IInteraction.Active => true;
		bool IInteraction.Running => _isRunning;

		/// <summary>Each start request starts the sequence only for its own trigger type.</summary>
		private bool TryStart(InteractionTrigger trigger)
		{
			// The && means the sequence starts only when the helper's check passes, and true is
			// returned only in that case.
			return InteractionHelpers.CheckStart(this, trigger) && InteractionStarted();
		}

		bool IInteraction.OnUISelect() => TryStart(InteractionTrigger.StartOnUI);
		bool IInteraction.OnAutoStart() => TryStart(InteractionTrigger.AutoStart);
		bool IInteraction.OnStartOnly() => TryStart(InteractionTrigger.StartOnStartOnly);
		bool IInteraction.OnCustomStart() => TryStart(InteractionTrigger.CustomStart);
		bool IInteraction.OnTargetReached(GameObject other) => TryStart(InteractionTrigger.StartOnTargetReached);
		bool IInteraction.OnTriggerEnter(GameObject other) => TryStart(InteractionTrigger.StartOnTouch);
		void IInteraction.OnTriggerExit(GameObject other) { }
		void IInteraction.OnAggregateStart(IInteraction aggregate) { }
		void IInteraction.OnAggregateEnd(IInteraction aggregate) { }

		/// <summary>Stops the sequence without raising the ended event.</summary>
		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
			// Because no ended event is raised, the wrapper counts no completion, fires no end
			// triggers and saves nothing.
			_isRunning = false;
		}

		#endregion

		[SerializeField, HideInInspector]
		private Interaction wrapper;
		/// <summary>
		/// Serialized but hidden, so the running state is kept with the component.
		/// </summary>
		[SerializeField, HideInInspector]
		private bool _isRunning;

		[SerializeField]
		private InteractionTrigger startOn = InteractionTrigger.StartOnUI;

		[SerializeField]
		private Conversation RestartDialogue;

		[SerializeField]
		private Conversation SuccessDialogue;
	}
}
