using UnityEngine;

namespace fenlarix.rip
{
	/// <summary>Add this component to a character that's using custom colliders with a controlled Cloth object.</summary>
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class ClothFixMultipleColliders : MonoBehaviour
	{
	}
}
