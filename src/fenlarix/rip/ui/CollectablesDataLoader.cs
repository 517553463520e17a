/*
 * Instantiates every collectable from a CollectablesSO under one parent object. Each instance is
 * kept only if it contains an ExaminableObject, and the item's data is then loaded and mapped to
 * that component. Initialise only sets a flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
	public class CollectablesDataLoader : MonoBehaviour
	{
		[SerializeField] private CollectablesSO collectablesSo = null;

		[SerializeField] private GameObject collectableObjectParentGO = null;

		private Dictionary<CollectableItemDataSO, ExaminableObject> collectableObject_LUT = new Dictionary<CollectableItemDataSO, ExaminableObject>();

		private bool isInitialised = false;

		private void Awake()
		{
		}

		public void Initialise()
		{
			if (isInitialised)
			{
				return;
			}

			// Don't do anything. Data loaded initially by collectables page.
			isInitialised = true;
		}
		
		public void LoadCollectablesData()
		{
			// Clearing the map first means a repeated load rebuilds it. Adding the same data asset
			// twice would throw on the dictionary's duplicate key.
			collectableObject_LUT.Clear();
			foreach (var collectableItem in collectablesSo.CollectableItems)
			{
				GameObject newCollectableGO = InstantiateCollectableObject(collectableItem);

				if (null == newCollectableGO)
				{
					continue;
				}
				
				// Searches the instance itself and its descendants, including inactive ones.
				ExaminableObject examinableObject = newCollectableGO.GetComponentInChildren<ExaminableObject>(true);
				if (null == examinableObject)
				{
					// Instances without an ExaminableObject are removed so they do not linger
					// under the parent.
					Destroy(newCollectableGO);
					continue;
				}
                
				collectableItem.Load(); // Load data first
				collectableObject_LUT.Add(collectableItem, examinableObject);
			}
		}

		/// <summary>
		/// Instantiate a collectable into the world.
		/// </summary>
		/// <param name="collectableItem">Collectable data to instantiate.</param>
		/// <returns>New instance of the the collectable object.</returns>
		private GameObject InstantiateCollectableObject(CollectableItemDataSO collectableItem)
		{
			if (null == collectableItem)
			{
				return null;
			}

			GameObject collectableGO = Instantiate(collectableItem.Prefab);

			if (null == collectableGO)
			{
				return null;
			}

			// SetParent keeps the world pose by default. Resetting the local scale, position and
			// rotation snaps the object onto the parent's origin at unit scale.
			collectableGO.transform.SetParent(collectableObjectParentGO.transform);
			collectableGO.transform.localScale = Vector3.one;
			collectableGO.transform.localPosition = Vector3.zero;
			collectableGO.transform.localRotation = Quaternion.identity;
			
			return collectableGO;
		}
	}
}
