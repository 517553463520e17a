using System;

namespace fenlarix.rip {
	/// <summary>
	/// One step of an AnimControllerTriggerable's sequence: the animator trigger it sets.
	/// </summary>
	[Serializable]
	public struct AnimTriggerInfo {
		public string triggerName;
	}
}
