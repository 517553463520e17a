/*
 * Holds a focus entity and a camera focus behaviour; its Trigger method does nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace fenlarix.rip {
	public class EventSetCameraFocus : MonoBehaviour {
		public EntitySO focusObject;

		public void Trigger() {
		}

		public eBehaviourCameraFocusOn behaviour;
	}
}
