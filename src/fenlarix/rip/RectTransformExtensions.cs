/*
 * Resizes a RectTransform while keeping its pivot point in place.
 */
using UnityEngine;

namespace fenlarix.rip
{
	public static class RectTransformExtensions {
	
		public static void SetSize (this RectTransform trans, Vector2 newSize) {
			Vector2 oldSize = trans.rect.size;
			Vector2 deltaSize = newSize - oldSize;
			// With pivot 0.5 and width going from 100 to 140, each offset moves 20 outward; with
			// pivot 0, only offsetMax moves, by 40.
			trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
			trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
		}

		public static void SetHeight(this RectTransform trans, float newSize)
		{
			trans.SetSize(new Vector2(trans.rect.size.x, newSize));
		}
	}
}
