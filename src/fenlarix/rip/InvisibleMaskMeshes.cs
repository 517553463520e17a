/*
 * On Start, gives each Renderer here and in active children a new material using the
 * Custom/InvisibleMask shader.
 */
using UnityEngine;

namespace fenlarix.rip {
	public sealed class InvisibleMaskMeshes : MonoBehaviour
	{
		void Start()
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers){
				renderer.material = new Material(Shader.Find("Custom/InvisibleMask")); 
			}
		}
	}
}
