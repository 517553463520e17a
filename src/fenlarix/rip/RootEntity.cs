/*
 * Keeps one live object per EntitySO. Awake destroys this object if the EntitySO already has a
 * different instance. Otherwise it copies the persistence flags into the EntitySO, can mark the
 * object to survive level loads, and registers the EntitySO with EntitySingletons. OnDestroy
 * unregisters the EntitySO only if Awake registered it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Entity))]
	public sealed class RootEntity : MonoBehaviour
	{
		private Entity entity;
		[SerializeField]
		private bool persistIfAlreadyInstanced = true;
		[SerializeField]
		private bool persistBetweenLevelLoads = true;

		public bool PersistIfAlreadyInstanced { get { return persistIfAlreadyInstanced; } }
		public bool PersistBetweenLevelLoads { get { return persistBetweenLevelLoads; } }

		private bool refCounted = false;

		private void Awake()
		{
			entity = GetComponent<Entity>();
			if (!entity)
			{
				return;
			}

			EntitySO entitySO = entity.so;
			if (!entitySO)
			{
				return;
			}

			Entity instance = entitySO.Instance;
			if (instance != null && instance != entity)
			{
				// A duplicate returns before refCounted is set, so its OnDestroy does not remove
				// the existing instance's registration.
				Destroy(entity.gameObject);
				return;
			}

			entitySO.PersistIfAlreadyInstanced = persistIfAlreadyInstanced;
			entitySO.PersistBetweenLevelLoads = persistBetweenLevelLoads;
			entitySO.FixupWithExistingInstance(entity);

			if (persistBetweenLevelLoads)
			{
				DontDestroyOnLoad(entity.gameObject);
			}

			refCounted = true;

			EntitySingletons singletons = Singleton<EntitySingletons>.Instance;
			// Tests for a plain null reference, not Unity's overloaded null check.
			if (!ReferenceEquals(singletons, null))
			{
				singletons.Add(entitySO);
			}
		}

		private void OnDestroy()
		{
			if (!refCounted)
			{
				return;
			}

			// Uses a plain reference test on entity before reading its EntitySO, which is then
			// checked with Unity's own truth test.
			EntitySO entitySO = ReferenceEquals(entity, null) ? null : entity.so;
			if (entitySO)
			{
				EntitySingletons singletons = Singleton<EntitySingletons>.Instance;
				if (!ReferenceEquals(singletons, null))
				{
					singletons.Remove(entity.so);
				}
			}
		}
	}
}
