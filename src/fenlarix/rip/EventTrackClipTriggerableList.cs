/*
 * Serializable component that only holds an editable list of MonoBehaviour references.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
	[System.Serializable]
	public sealed class EventTrackClipTriggerableList : MonoBehaviour {
		public List<MonoBehaviour> triggerables = new List<MonoBehaviour>();
	}
}
