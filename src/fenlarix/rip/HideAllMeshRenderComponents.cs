/*
 * On Start, disables every Renderer on this object and its active children, which stay active.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class HideAllMeshRenderComponents : MonoBehaviour
	{
		void Start()
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers){
				renderer.enabled = false;
			}
		}
	}
}
