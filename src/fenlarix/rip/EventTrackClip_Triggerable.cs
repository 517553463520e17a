/*
 * Timeline event clip that resolves a MonoBehaviour and calls OnTrigger on every ITriggerable
 * component on its GameObject, ignoring their results.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	public sealed class EventTrackClip_Triggerable : EventTrackClip {
		public ExposedReference<MonoBehaviour> triggerable;

		public override void Trigger(IExposedPropertyTable resolver) {
			MonoBehaviour monoBehaviour = triggerable.Resolve(resolver);
			if (monoBehaviour == null) {
				return;
			}
			ITriggerable[] triggerables = monoBehaviour.GetComponents<ITriggerable>();
			foreach (ITriggerable clipTrigger in triggerables) {
				if (clipTrigger != null) {
					clipTrigger.OnTrigger();
				}
			}
		}
	}
}
