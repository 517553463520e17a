/*
 * Keeps a child GameObject tagged "GUIAttachPoint" placed where GUI elements should anchor on a
 * character. The child is created in Awake under offsetBone, or under this transform. Each Update
 * moves it to the marker's position if a marker is set, otherwise to localPosition.
 * PopulateDefaults picks the offset bone and reference bones by name.
 */
using System;
using UnityEngine;
using System.Linq;
using fenlarix.rip;

namespace fenlarix.rip
{
	[Serializable]
	public sealed class GUIAttachPointInitData : IData<GUIAttachPointInitData> { }

	public sealed class GUIAttachPoint : MonoBehaviour, IInitialisable<GUIAttachPoint, GUIAttachPointInitData>
	{
		[SerializeField]
		private Transform[] referenceBones;
		[SerializeField]
		private Transform offsetBone;
		[SerializeField]
		private Vector3 offset;
		[SerializeField]
		private MarkerSO marker;                // restricts to a single position
		private Vector3 defaultOffset = new Vector3(0, 0.2f, 0);
		[SerializeField]
		private bool noBones = false;
		private GameObject guiAttachPoint;

		public Vector3 attachPoint
		{
			get
			{
				if (null != marker)
					return marker.position;
				else
					return ((offsetBone) ? offsetBone : transform).position + localPosition;
			}
		}

		/// <summary>
		/// Averages the non-null reference bones, though the divisor is the full array length. The
		/// average is made relative to offsetBone and then offset is added. For example, bones at y
		/// 1 and 2 with offsetBone at y 0 and offset (0,0.2,0) give y 1.7.
		/// </summary>
		public Vector3 localPosition
		{
			get
			{
				Vector3 leftEyeBase = Vector3.zero;
				if (referenceBones?.Length > 0)
				{
					foreach (Transform br in referenceBones)
					{
						if (br)
						{
							leftEyeBase += br.position;
						}
					}
					leftEyeBase /= referenceBones.Length;
				}
				if (offsetBone)
				{
					leftEyeBase -= offsetBone.position;
				}

				return leftEyeBase + offset;
			}
		}
		
		public GUIAttachPoint Init(GUIAttachPointInitData data)
		{
			PopulateDefaults();
			return this;
		}

		void Awake()
		{
			// Defaults are filled only when no bones were assigned, and never when noBones is set.
			if (referenceBones == null && !noBones)
				PopulateDefaults();

			guiAttachPoint = new GameObject("GUIAttachPoint_" + name);
			guiAttachPoint.tag = "GUIAttachPoint";
			guiAttachPoint.transform.parent = (offsetBone) ? offsetBone : transform;
			if (marker != null) guiAttachPoint.transform.position = marker.position;
			else guiAttachPoint.transform.localPosition = localPosition;
		}

		private void Update()
		{
			if (guiAttachPoint)
			{
				if (marker != null) guiAttachPoint.transform.position = marker.position;
				else guiAttachPoint.transform.localPosition = localPosition;
			}
		}

		public void PopulateDefaults()
		{
			if (noBones)
				return;

			offset = defaultOffset;
			// Case-sensitive name match over this object and all descendants, inactive ones
			// included. The first "ROOT" found wins, with this transform as the fallback.
			Transform root = gameObject.GetComponentsInChildren<Transform>(true).FirstOrDefault((x) => x.name.Contains("ROOT"));
			if (!root) root = transform;
			offsetBone = root;

			if (root)
			{
				// The first descendant of root whose name contains "Head" or "head". If none
				// exists, the array holds one null entry, which localPosition skips.
				Transform head = root.gameObject.GetComponentsInChildren<Transform>(true).FirstOrDefault((x) => x.name.Contains("Head") || x.name.Contains("head"));
				referenceBones = new Transform[] { head};
			}
		}

		private void Reset()
		{
			PopulateDefaults();
		}
	}
}
