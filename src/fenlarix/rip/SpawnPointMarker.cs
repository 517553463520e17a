/*
 * A marker that places one entity in the scene, either by instantiating the entity's prefab
 * beneath itself or by moving an already existing instance of it here from another marker. It
 * copies the enabled and default flags to and from its SpawnPointData, and the reference to the
 * placed object decides whether it is occupied. Disabling the marker destroys what it placed and
 * asks ActorList to clean its lists. When DefaultMarker is switched on in the inspector, the flag
 * is cleared on every other marker for the same entity.
 */
using UnityEngine;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class SpawnPointMarker : MonoBehaviour, IInstance<SpawnPointMarker, SpawnPointData>
    {
#region SPAWNING

        [SerializeField, HideInInspector]
        private SpawnPointData spawnPointData;

        [SerializeField]
        private EntitySO entity;
        /// <summary>
        /// Object currently placed here; Occupied reads false once this is null or destroyed.
        /// </summary>
        private GameObject cached;

        [SerializeField]
        private bool defaultMarker;
        /// <summary>
        /// Last applied default flag; ValidateDefault compares against it to detect an inspector
        /// change.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool cachedDefault;

        private bool markerOccupied;

        /// <summary>
        /// Set in OnDestroy; once true, Despawn skips the ActorList cleanup.
        /// </summary>
        private bool applicationIsQuitting;

        [SerializeField]
        private bool spawnEnabled = true;
        [SerializeField, HideInInspector]
        private bool cachedEnabled = true;

        public EntitySO Entity => this.entity;

        public Character Character
        {
            set
            {
                // Only a character of the same entity is taken; occupancy then follows whether
                // that entity currently has a root object.
                if(this.Entity == value.Entity)
                {
                    this.cached = value.Entity.Root;
                    this.Occupied = null != this.cached;
                }
            }
        }

        public SpawnPointData Data
        {
            get => this.spawnPointData;
            set
            {
                this.spawnPointData = value;

                // Switching to a different entity first removes whatever was placed for the old
                // one.
                if(this.entity != this.spawnPointData.Entity)
                {
                    this.Despawn();
                    this.entity = this.spawnPointData.Entity;
                }

                this.spawnEnabled = this.spawnPointData.Enabled;
                this.DefaultMarker = this.spawnPointData.DefaultMarker;
            }
        }

        public bool Occupied
        {
            get
            {
                // A missing or destroyed placed object clears occupancy whenever this is read.
                if(!this.cached)
                {
                    this.markerOccupied = false;
                }

                return this.markerOccupied;
            }
            set => this.markerOccupied = value;
        }

        public void Vacate()
        {
            this.cached = null;
            this.Occupied = false;
        }

        bool SpawnEnabled
        {
            get => this.spawnEnabled;
            set
            {
                this.spawnEnabled = value;

                if(null != this.Data)
                {
                    this.Data.Enabled = value;
                }

                this.cachedEnabled = value;

                // Also activates or deactivates this object, so switching spawning off hides the
                // marker and triggers OnDisable, which despawns.
                this.gameObject.SetActive(value);
            }
        }

        public bool DefaultMarker
        {
            get => this.defaultMarker;
            private set
            {
                this.defaultMarker = value;
                this.cachedDefault = value;
                if(null != this.Data)
                {
                    this.Data.DefaultMarker = value;
                }
            }
        }

#endregion

        public void OnEnable()
        {
            // Enabling forces spawning on and writes true back into Data.
            this.SpawnEnabled = true;
            this.cachedDefault = this.defaultMarker;

            this.transform.hasChanged = true;
        }

        public void OnDisable()
        {
            this.Despawn();
        }

        void OnValidate()
        {
            this.ValidateDefault();
        }

        void OnDestroy()
        {
            this.applicationIsQuitting = true;
        }

        internal void DelaySpawn()
        {
            // Spawns immediately only in edit mode; during play this method does nothing.
            if(Application.isEditor && !Application.isPlaying)
            {
                this.Spawn();
                return;
            }
        }

        public GameObject Spawn()
        {
            // An existing object is torn down when the marker has no entity, or when the object's
            // Entity component refers to a different entity asset.
            if(this.cached)
            {
                var entity = this.cached.GetComponentInChildren<Entity>();
                if(!this.entity || (entity && entity.so != this.entity))
                {
                    this.Despawn();
                }
            }

            if(!this.gameObject.activeInHierarchy)
            {
                return null;
            }

            if(this.Occupied)
            {
                return null;
            }

            var actorList = Application.isPlaying ? Singleton<ActorList>.Instance : null;

            // Dormant entities are not placed during play.
            if(actorList && actorList.IsDormant(this.entity))
            {
                return null;
            }

            // A new instance is created only when nothing is placed here, the entity has a prefab
            // and no instance of it exists yet; otherwise Summon tries to move the existing
            // instance here.
            if(null == this.cached && null != this.entity && null != this.entity.Prefab && null == this.entity.Root)
            {
                if(actorList && actorList.IsCharacterInCharacterList(this.entity))
                {
                    Debug.LogErrorFormat("spawning entity {0} on spawnpoint {1} in scene {2}. Entity identified as a character, has no Root but is in the Character list. Shenanigans!", this.entity.name, this.name, this.gameObject.scene.name);
                    return null;
                }
                // Need to instantiate the prefab under this spawn point.
                this.cached = this.entity.Instantiate(this.transform.position, this.transform.rotation, this.transform);

                this.Occupied = this.cached != null;
            }
            else
            {
                this.Summon();
            }

            return this.cached;
        }

        public void Summon()
        {
            if(this.Entity == null)
            {
                return;
            }

            if(this.Occupied)
            {
                return;
            }

            // If the entity's root is already a direct child of this marker, it stays where it is.
            var existingRoot = this.Entity.Root;
            var existingRootParent = existingRoot?.transform.parent?.gameObject;
            if(existingRootParent == this.gameObject)
            {
                return;
            }

            if(existingRoot)
            {
                // The marker previously holding the instance is vacated so it no longer counts
                // itself occupied.
                var existingRootRoot = existingRootParent?.GetComponent<SpawnPointMarker>();
                if(existingRootRoot)
                {
                    existingRootRoot.Vacate();
                }

                // Reparenting and zeroing the local pose puts the instance exactly on this marker.
                existingRoot.transform.parent = this.transform;
                existingRoot.transform.localPosition = Vector3.zero;
                existingRoot.transform.localRotation = Quaternion.identity;
                this.cached = existingRoot;

                this.Occupied = true;
            }

            // Runs even when no root existed, so during play a character of this entity is still
            // moved onto this marker.
            this.SettleCharacter();
        }

        void SettleCharacter()
        {
            if(!Application.isPlaying)
            {
                return;
            }

            var actorList = Singleton<ActorList>.Instance;
            var character = actorList.GetCharacterOfType(this.Entity);
            if(character == null)
            {
                return;
            }

            var movement = character.CharacterMovement;
            if(movement)
            {
                movement.InteractionTargetReached();
            }

            var locomotion = character.Locomotion;
            if(locomotion)
            {
                // Teleports the character to this marker's world position and rotation.
                locomotion.Teleport(this.transform.position, this.transform.rotation);
            }
        }

        void Despawn()
        {
            if(!this.cached)
            {
                return;
            }

            if(null != this.Data)
            {
                // The data forgets its cached marker object, so its next Instantiate builds a new
                // one.
                this.Data.Clear();
            }

            Picker.Util.DestroyObject(this.cached);
            this.cached = null;

            var actorList = Singleton<ActorList>.Instance;

            if(!this.applicationIsQuitting && actorList)
            {
                actorList.CleanActorLists();
            }

            this.markerOccupied = false;
        }

        void ValidateDefault()
        {
            // Acts only when the flag has just been turned on; turning it off or leaving it
            // unchanged skips the search. Example: ticking DefaultMarker on a marker for entity E
            // clears the flag on every other marker for E, and on their data too.
            if(this.defaultMarker && this.defaultMarker != this.cachedDefault)
            {
                if(this.Entity)
                {
                    foreach(var markerOther in Object.FindObjectsOfType<SpawnPointMarker>())
                    {
                        if(this == markerOther)
                        {
                            continue;
                        }

                        if(this.Entity == markerOther.Entity)
                        {
                            markerOther.DefaultMarker = false;
                        }
                    }
                }
            }
            // Re-applies the flag so cachedDefault and Data both match it.
            this.DefaultMarker = this.defaultMarker;
        }
    }
}
