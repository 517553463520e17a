/*
 * Timeline event clip that, when triggered, tells cameraTools to focus on the object or actor
 * given by focusObject, or otherwise sets the focus behaviour directly; nothing happens when
 * cameraTools is unset.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class EventTrackClip_CameraFocus : EventTrackClip {

		public EntitySO focusObject;
		public eBehaviourCameraFocusOn behaviour;

		public override void Trigger(IExposedPropertyTable resolver) {
			if (cameraTools) {
				switch(behaviour) {
					case eBehaviourCameraFocusOn.Object:
						cameraTools.SetCameraFocusToObject(focusObject);
						break;
					case eBehaviourCameraFocusOn.Actor:
						cameraTools.SetCameraFocusToActor(focusObject);
						break;
					case eBehaviourCameraFocusOn.Speaker:
					case eBehaviourCameraFocusOn.None:
					default:
						cameraTools.SetCameraFocusBehaviour(behaviour);
						break;
				}
			}
		}
	}
}
