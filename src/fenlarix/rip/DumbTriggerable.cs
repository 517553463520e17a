/*
 * A triggerable that does nothing and always reports success.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class DumbTriggerable : MonoBehaviour, ITriggerable {
		bool ITriggerable.OnTrigger() {
			return DumbTrigger();
		}

		public bool DumbTrigger() {
			return true;
		}
	}
}
