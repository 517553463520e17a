/*
 * Starts a Slate cutscene when an interaction of the configured trigger kind reaches this
 * component. Each IInteraction entry point compares startOn with its own trigger and, on a match,
 * calls Play, which plays the cutscene from startTime and raises OnInteractionStarted.
 * OnInteractionEnded is raised later from the cutscene's completion callback. Awake hands the
 * component to InteractionHelpers to create its wrapper, which is then stored through
 * IInteraction.Wrapper.
 */
using UnityEngine;

namespace fenlarix.rip
{
	[ExecuteInEditMode]
	[AddComponentMenu("SLATE/Play Cutscene On Interaction")]
	[RequireComponent(typeof(InteractableObject))]
	public class PlayCutsceneOnInteraction : MonoBehaviour, IInteraction
	{
		public event InteractionStarted OnInteractionStarted;

		public event InteractionEnded OnInteractionEnded;

		/// <summary>
		/// Handlers added here are discarded, so subscribing to the exit event has no effect.
		/// </summary>
		public event InteractionExited OnInteractionExited
		{
			add
			{
			}

			remove
			{
			}
		}

		[SerializeField]
		private Slate.Cutscene cutscene;

		[SerializeField]
		private float startTime;

		[SerializeField]
		[HideInInspector]
		private Interaction wrapper;

		/// <summary>
		/// Selects the single trigger kind that may start the cutscene; the default is touch.
		/// </summary>
		[SerializeField]
		private InteractionTrigger startOn = InteractionTrigger.StartOnTouch;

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

		public static GameObject Create()
		{
			return new GameObject("Cutscene Interaction").AddComponent<PlayCutsceneOnInteraction>().gameObject;
		}

		/// <summary>
		/// Returns true only when playback was started. A missing cutscene logs an error and
		/// returns false, and an already active cutscene returns false, so repeated triggers during
		/// playback are ignored.
		/// </summary>
		private bool Play()
		{
			if (cutscene == null)
			{
				Debug.LogError("Cutscene is not provided", base.gameObject);
				return false;
			}
			if (cutscene.isActive)
			{
				return false;
			}
			// The callback given to Play raises OnInteractionEnded when playback finishes, while
			// OnInteractionStarted fires right after this call.
			cutscene.Play(startTime, delegate
			{
				if (this.OnInteractionEnded != null)
				{
					this.OnInteractionEnded(this);
				}
			});
			if (this.OnInteractionStarted != null)
			{
				this.OnInteractionStarted(this);
			}
			return true;
		}

		Interaction IInteraction.Wrapper
		{
			get
			{
				return wrapper;
			}
			set
			{
				wrapper = value;
			}
		}

		InteractionTrigger IInteraction.TriggerType
		{
			get
			{
				return startOn;
			}
		}

		bool IInteraction.BlockingMovement
		{
			get
			{
				return false;
			}
		}

		bool IInteraction.Active
		{
			get
			{
				return true;
			}
		}

		bool IInteraction.Running
		{
			get
			{
				return cutscene.isActive;
			}
		}

		bool IInteraction.OnTargetReached(GameObject other)
		{
			if (startOn == InteractionTrigger.StartOnTargetReached)
			{
				return Play();
			}
			return false;
		}

		bool IInteraction.OnTriggerEnter(GameObject other)
		{
			if (startOn == InteractionTrigger.StartOnTouch)
			{
				return Play();
			}
			return false;
		}

		void IInteraction.OnTriggerExit(GameObject other)
		{
		}

		bool IInteraction.OnUISelect()
		{
            // Short-circuiting keeps Play from running unless the trigger is button interaction.
            return
                startOn == InteractionTrigger.StartOnButtonInteraction &&
                Play();
        }

		bool IInteraction.OnAutoStart()
		{
			if (startOn == InteractionTrigger.AutoStart)
			{
				return Play();
			}
			return false;
		}

		bool IInteraction.OnStartOnly()
		{
			// Start-only and custom triggers are checked through InteractionHelpers.CheckStart
			// rather than by comparing startOn directly.
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.StartOnStartOnly))
			{
				return Play();
			}
			return false;
		}

		bool IInteraction.OnCustomStart()
		{
			if (InteractionHelpers.CheckStart(this, InteractionTrigger.CustomStart))
			{
				return Play();
			}
			return false;
		}

		void IInteraction.OnAggregateStart(IInteraction aggregate)
		{
		}

		void IInteraction.OnAggregateEnd(IInteraction aggregate)
		{
		}

		void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite)
		{
		}
	}
}
