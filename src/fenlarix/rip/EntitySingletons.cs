/*
 * A persistent singleton that reference-counts EntitySO assets and owns the instances they spawn.
 * The first Add for an asset instantiates its prefab, and later Adds only raise the count. Remove
 * lowers the count and destroys the instance when the last reference goes. Dispose destroys the
 * instance whatever the count. When the singleton is destroyed, the instance of every asset still
 * counted is destroyed. Collections are handled item by item, so an asset listed twice counts
 * twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
    public sealed class EntitySingletons : fenlarix.rip.Singleton<EntitySingletons> {
        /// <summary>
        /// Maps each asset to its number of outstanding Adds. An entry exists only while that count
        /// is at least one.
        /// </summary>
        private Dictionary<EntitySO, int> entityRefs = new Dictionary<EntitySO, int>();

        protected override void AwakeSingleton() {
            base.AwakeSingleton();
            Persist = true;
        }

        protected override void OnDestroy() {
            foreach (var entity in entityRefs.Keys) {
                entity.DestroyInstance();
            }
            base.OnDestroy();
        }

        public void Add(EntityCollectionSO entities) => Add(entities?.Items);

        public void Add(List<EntitySO> entities) {
            if (entities == null) {
                return;
            }
            foreach (EntitySO entity in entities) {
                Add(entity);
            }
        }

        public GameObject Add(EntitySO entity) {
            if (!entity) {
                return null;
            }
            int refCount;
            entityRefs.TryGetValue(entity, out refCount);
            if (refCount <= 0) {
                // Prefabs that carry RootEntity spawn at the scene root. Others become children of
                // this singleton.
                Transform parent = entity.Prefab.GetComponent<RootEntity>() ? null : transform;
                entity.Instantiate(parent);
                Debug.LogFormat("Instantiate RootEntity: {0}", entity.Instance.name);
            }
            // Example: the first Add finds no entry (count 0), instantiates, and stores 1. A
            // second Add stores 2 without instantiating.
            entityRefs[entity] = ++refCount;
            return entity.Root;
        }

        public void Remove(EntityCollectionSO entities) => Remove(entities?.Items);

        public void Remove(List<EntitySO> entities) {
            if (entities == null) {
                return;
            }
            foreach (EntitySO entity in entities) {
                Remove(entity);
            }
        }

        public void Remove(EntitySO entity) {
            if (!entity) {
                return;
            }

            int refCount;
            // Assets that were never added are ignored.
            if (entityRefs.TryGetValue(entity, out refCount)) {
                // Example: a count of 2 drops to 1 and the instance stays. A count of 1 removes
                // the entry and destroys the instance.
                if (refCount > 1) {
                    entityRefs[entity] = --refCount;
                    // something else could have a ref, do not delete
                } else {
                    entityRefs.Remove(entity);
                    entity.DestroyInstance();
                }
            }
        }

        public void Dispose(List<EntitySO> entities) {
            foreach (EntitySO entity in entities) {
                Dispose(entity);
            }
        }

        public void Dispose(EntitySO entity) {
            if (!entity) {
                return;
            }
            // Unlike Remove, this also drops the references held by other callers.
            if (entityRefs.ContainsKey(entity)) {
                entityRefs.Remove(entity);
            }
            entity.DestroyInstance();
        }
    }
}
