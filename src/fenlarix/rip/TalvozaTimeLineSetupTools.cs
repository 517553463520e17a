using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	/// <summary>
	/// Sits beside a timeline's PlayableDirector: binds the scene's actors to their tracks when the
	/// timeline starts, shows and hides actors that only appear in it, and keeps what its cameras
	/// focus on (the speaker of the current line, an object or an actor).
	/// </summary>
	public sealed class TalvozaTimeLineSetupTools : MonoBehaviour {
		[Tooltip("A background timeline leaves the cameras alone.")]
		[SerializeField] private bool isBackgroundTimeline;
		[SerializeField] private TrackMapping[] trackMappings = new TrackMapping[0];
		[SerializeField] private TimelineActorSettings[] actorSettings = new TimelineActorSettings[0];
		[SerializeField] private eBehaviourCameraFocusOn cameraFocus = eBehaviourCameraFocusOn.Speaker;

		private EntitySO cameraFocusEntity;
		private GameObject speaker;

		public bool IsBackgroundTimeline { get { return isBackgroundTimeline; } }

		public CameraDirector CameraDirector { get { return CameraDirector.director; } }

		/// <summary>
		/// The actor speaking the current line; cameras cut to while focusing on the speaker look at it.
		/// </summary>
		public GameObject Speaker {
			get { return speaker; }
			set { speaker = value; }
		}

		/// <summary>
		/// What the timeline's cameras look at now; null when focusing on nothing.
		/// </summary>
		public GameObject CurrentCameraFocusObject {
			get {
				switch (cameraFocus) {
					case eBehaviourCameraFocusOn.Speaker:
						return speaker;
					case eBehaviourCameraFocusOn.Object:
						return cameraFocusEntity ? cameraFocusEntity.Root : null;
					case eBehaviourCameraFocusOn.Actor:
						return ActorObject(cameraFocusEntity);
					default:
						return null;
				}
			}
		}

		public void SetCameraFocusToObject(EntitySO focusObject) {
			cameraFocusEntity = focusObject;
			SetCameraFocusBehaviour(eBehaviourCameraFocusOn.Object);
		}

		public void SetCameraFocusToActor(EntitySO actor) {
			cameraFocusEntity = actor;
			SetCameraFocusBehaviour(eBehaviourCameraFocusOn.Actor);
		}

		public void SetCameraFocusBehaviour(eBehaviourCameraFocusOn behaviour) {
			cameraFocus = behaviour;
			RefreshFocus();
		}

		/// <summary>
		/// Binds each mapped track to its actor (or the actor's component of the track's binding
		/// type) and shows the actors that appear only in the timeline.
		/// </summary>
		public void PositionActors() {
			PlayableDirector director = GetComponent<PlayableDirector>();
			foreach (TrackMapping mapping in trackMappings) {
				GameObject actor = mapping != null && mapping.track ? ActorObject(mapping.entity) : null;
				if (!actor) {
					continue;
				}
				TrackBindingTypeAttribute binding = mapping.track.GetType().GetCustomAttribute<TrackBindingTypeAttribute>(true);
				mapping.boundObj = (binding != null && typeof(Component).IsAssignableFrom(binding.type)) ? (Object)actor.GetComponent(binding.type) : actor;
				if (director) {
					director.SetGenericBinding(mapping.track, mapping.boundObj);
				}
			}
			ShowTimelineOnlyActors(true);
		}

		/// <summary>
		/// Hides the actors that appear only in the timeline again.
		/// </summary>
		public void TimelineStop() {
			ShowTimelineOnlyActors(false);
		}

		private void Start() {
			PlayableDirector director = GetComponent<PlayableDirector>();
			if (!director || director.state != PlayState.Playing) {
				ShowTimelineOnlyActors(false);
			}
		}

		private void ShowTimelineOnlyActors(bool show) {
			foreach (TimelineActorSettings settings in actorSettings) {
				GameObject actor = (settings != null && settings.disableOutsideTimeline) ? ActorObject(settings.actor) : null;
				if (actor) {
					actor.SetActive(show);
				}
			}
		}

		/// <summary>
		/// Refocuses the active camera at once, unless this timeline leaves the cameras alone.
		/// </summary>
		private void RefreshFocus() {
			CameraDirector cameraDirector = isBackgroundTimeline ? null : CameraDirector;
			if (cameraDirector) {
				cameraDirector.SetFocusObject(CurrentCameraFocusObject);
			}
		}

		/// <summary>
		/// The scene's character for the entity, else the entity's own instance.
		/// </summary>
		private static GameObject ActorObject(EntitySO entity) {
			if (!entity) {
				return null;
			}
			ActorList actorList = Singleton<ActorList>.Instance;
			Character character = actorList ? actorList.GetCharacterOfType(entity) : null;
			return character ? character.gameObject : entity.Root;
		}
	}
}
