/*
 * Each frame lists every current touch by finger id, phase, tap count and screen position, under a
 * header.
 */
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class InputInfoDebugControl : DebugControl
	{
		protected override void UpdateDebugInfo()
        {
			debugText = "// Input\n";

			foreach (Touch touch in Input.touches)
			{
				debugText += "touch" + touch.fingerId + ": " + touch.phase + " " + touch.tapCount + " " + touch.position + "\n";
			}

			debugText += "\n\n";
		}
	}
}
