/*
 * Asks EntitySingletons to dispose the listed entities and, if a collection is set, every item in
 * it; with no EntitySingletons present it does nothing but still returns true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
	public sealed class EntityDisposeTriggerable : MonoBehaviour, ITriggerable {

		[SerializeField]
		private EntityCollectionSO entityCollection;

		[SerializeField]
		private List<EntitySO> entities = new List<EntitySO>();

		bool ITriggerable.OnTrigger() {
			EntitySingletons entSingleton = Singleton<EntitySingletons>.Instance;
			if(!entSingleton) {
				return true;
			}

			entSingleton.Dispose(entities);
			if(entityCollection) {
				entSingleton.Dispose(entityCollection.Items);
			}

			return true;
		}
	}
}
