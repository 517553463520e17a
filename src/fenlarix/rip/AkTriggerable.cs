/*
 * Fires each configured AkUnityEventHandler through CustomTrigger when triggered, skipping null
 * list entries, and reports success even when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
	public sealed class AkTriggerable : MonoBehaviour, ITriggerable {
		[SerializeField]
		private List<AkUnityEventHandler> akEventHandlers = new List<AkUnityEventHandler>();

		bool ITriggerable.OnTrigger() {
			foreach (AkUnityEventHandler handler in akEventHandlers) {
				if (handler == null)
					continue;

				handler.CustomTrigger();
			}
			return true;
		}
	}
}
