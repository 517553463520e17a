/*
 * Exposes two Inspector-assigned GameObjects, a viewable object and its parent, as read-only
 * properties for other components.
 */
using UnityEngine;

public sealed class Collectables3dViewController : MonoBehaviour
{
	[SerializeField] private GameObject _viewableObject = default;
	[SerializeField] private GameObject _viewableObjectParent = default;

	public GameObject ViewableObject
	{
		get { return _viewableObject; }
	}

	public GameObject ViewableObjectParent
	{
		get { return _viewableObjectParent; }
	}
}
