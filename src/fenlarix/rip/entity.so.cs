/*
 * An asset describing an entity: its prefab, a persistent EntityID, and, at runtime, the one
 * instance it has spawned or adopted. Instantiate replaces any earlier instance with a new copy of
 * the prefab, marked not to be saved or edited, unless PersistIfAlreadyInstanced keeps the
 * existing copy. FixupWithExistingInstance instead adopts an Entity already placed in a scene.
 * Load and Save pass through to the EntityID.
 */
using System;
using UnityEngine;

namespace fenlarix.rip {
    [CreateAssetMenu(fileName = "Entity", menuName = "Scriptable Objects/Gameplay/Entity", order = 1)]
    public sealed class EntitySO : ScriptableObject, IEntityID, IBlueprintable<EntitySO, Entity>, IData<EntitySO> {
        [SerializeField]
        private GameObject prefab;

        /// <summary>
        /// The Entity found in the spawned or adopted hierarchy. cached holds its root GameObject.
        /// </summary>
        private Entity entity;
        private GameObject cached;

        //properties
        private bool persistIfAlreadyInstanced;
        /// <summary>
        /// Neither flag has SerializeField, so they hold only runtime values set through the
        /// properties.
        /// </summary>
        private bool persistBetweenLevelLoads;

        [SerializeField]
        private EntityID id = new EntityID();

        public GameObject Prefab {
            get {
                return prefab;
            }
            set {
                prefab = value;
            }
        }

        public Entity Instance => entity;

        public GameObject Root => cached;

        public EntityID Id => id;

        public bool PersistIfAlreadyInstanced {
            get {
                return persistIfAlreadyInstanced;
            }
            set {
                persistIfAlreadyInstanced = value;
            }
        }

        public bool PersistBetweenLevelLoads {
            get {
                return persistBetweenLevelLoads;
            }
            set {
                persistBetweenLevelLoads = value;
            }
        }

        void OnEnable() {
            // Makes sure the asset has a Guid as soon as it loads, including in edit mode. Loading
            // save data happens only in play mode.
            id.InitGuid();
            if (Application.isPlaying) {
                Load();
            }
        }

        public void Load() => id.Load();

        public void Save(Guid guid) => id.Save(guid);

        public GameObject Instantiate(Vector3 position, Quaternion rotation, Transform parent) {
            if (!Prefab) {
                return null;
            }

            // With this flag set, an existing root is returned even if the position, rotation or
            // parent differ.
            if (persistIfAlreadyInstanced && null != cached) {
                return cached;
            }

            // Otherwise any earlier instance is destroyed, so the asset tracks one copy at a time.
            DestroyInstance();

            cached = parent ? GameObject.Instantiate(Prefab, position, rotation, parent) : GameObject.Instantiate(Prefab, position, rotation);
            // DontSave keeps the spawned objects out of saved scenes, and NotEditable blocks
            // inspector edits.
            cached.HideFlagsRecursive(HideFlags.DontSave | HideFlags.NotEditable);

            if (persistBetweenLevelLoads) {
                GameObject.DontDestroyOnLoad(cached);
            }
            // Searches the spawned hierarchy, root first, for the Entity. The result is null if
            // the prefab has none.
            entity = cached.GetComponentInChildren<Entity>();
            return cached;
        }

        public GameObject Instantiate(Transform parent = null) => Instantiate(Vector3.zero, Quaternion.identity, parent);

        public void DestroyInstance() {
            if (cached) {
                // Destroy is deferred and is used in builds and in play mode. Edit mode needs
                // DestroyImmediate.
                if (!Application.isEditor || Application.isPlaying) {
                    GameObject.Destroy(cached);
                } else {
                    GameObject.DestroyImmediate(cached);
                }
            }
            // Only cached is reset here. entity is reassigned by the next Instantiate or fixup.
            cached = null;
        }

        /// <summary>
        /// If an instance already exists in a scene then we need to patch the SO on play
        /// </summary>
        public void FixupWithExistingInstance(Entity existing) {
            // An asset that is already linked keeps its current instance. A second, different
            // placed Entity only produces an error log.
            if (cached && entity) {
                // shouldnt happen
                if (entity != existing) {
                    Debug.LogErrorFormat("Attempting to fixup an entity {0} that is already instanced {1}! fixup: {2}", name, cached.name, existing.name);
                }
                return;
            }

            if (!existing) {
                Debug.LogErrorFormat("Trying to fixup with invalid Entity! {0}", name);
                return;
            }

            // Unlike a spawned copy, the adopted object gets no hide flags and no
            // DontDestroyOnLoad.
            cached = existing.gameObject;
            entity = existing;
        }
    }
}
