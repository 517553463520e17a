/*
 * Timeline event clip that resolves a RigAttachPoints reference through the timeline's exposed
 * property table, then attaches or detaches all points according to behaviour.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace fenlarix.rip {
	public sealed class EventTrackClip_RigAttach : EventTrackClip {
		public ExposedReference<RigAttachPoints> _rigAttach;
		public RigAttachPoints.TriggerableBehaviour behaviour;

		public override void Trigger(IExposedPropertyTable resolver) {
			// An unbound reference resolves to null, and the clip then does nothing.
			RigAttachPoints rigAttachPoints = _rigAttach.Resolve(resolver);
			if(rigAttachPoints) {
				switch(behaviour) {
					case RigAttachPoints.TriggerableBehaviour.ApplyAttachmentSettings:
						rigAttachPoints.AttachAll();
						break;
					case RigAttachPoints.TriggerableBehaviour.RemoveAttachmentSettings:
						rigAttachPoints.DetachAll();
						break;
					case RigAttachPoints.TriggerableBehaviour.ToggleAttachmentSettings:
						break;
				}
			}
		}
	}
}
