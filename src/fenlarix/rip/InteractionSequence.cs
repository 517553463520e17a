using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Serialization;

namespace fenlarix.rip
{
	/// <summary>
	/// Creates an interaction wrapper for itself on Awake.
	/// </summary>
	public class InteractionSequence : MonoBehaviour
	{
		private void Awake()
		{
			InteractionHelpers.CreateInteractionWrapper(this as IInteraction);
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
			// Marks the sequence as running once it starts.
			_isRunning = true;
			return true;
		}

		private bool RestartSequence()
		{
			return true;
		}

		[SerializeField, HideInInspector]
		private Interaction wrapper;
		[SerializeField, HideInInspector]
		private bool _isRunning;

		[SerializeField]
		private Conversation RestartDialogue;

		[SerializeField]
		private Conversation SuccessDialogue;
	}
}
