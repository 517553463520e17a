/*
 * Describes one spawn entry: the entity to place, the marker asset that supplies its pose, and
 * enabled and default flags. Instantiate builds a GameObject under a given parent, poses it from
 * the marker asset, attaches a SpawnPointMarker and links that marker back to this entry. The
 * created object and marker are cached here and flagged not to be saved with the scene. Equality
 * compares only entity and marker, so two entries naming the same pair count as duplicates.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace fenlarix.rip
{
    [Serializable]
    public sealed class SpawnPointData : IData<SpawnPointData>, IBlueprintable<SpawnPointData, SpawnPointMarker>, IEquatable<SpawnPointData>
    {
        [SerializeField]
        private EntitySO entity;
        [SerializeField]
        private MarkerSO marker;

        /// <summary>
        /// Object built by the last Instantiate; Clear forgets it without destroying it.
        /// </summary>
        private GameObject  cached;
        private SpawnPointMarker spawn;

        [SerializeField]
        private bool defaultMarker;

        [SerializeField]
        private bool enabled = true;

        public EntitySO Entity
        {
            get => this.entity;
            set => this.entity = value;
        }

        public MarkerSO Marker
        {
            get => this.marker;
            set => this.marker = value;
        }

        public bool Enabled
        {
            get => this.enabled;
            set => this.enabled = value;
        }

        public bool DefaultMarker
        {
            get => this.defaultMarker;
            set => this.defaultMarker = value;
        }

        // Spawning related:

        public SpawnPointMarker Instance => this.spawn;

        public GameObject Root => this.cached;

        public GameObject Instantiate(Transform parent)
        {
            // Reuses the cached object only while it still sits under the same parent; a different
            // parent gets a fresh object, and the old one is no longer tracked here.
            if(this.cached && this.cached.transform.parent == parent)
            {
                return this.cached;
            }

            // Without an entity or a prefab nothing is built, and the previous cached value,
            // possibly null, is returned.
            if(!this.entity)
            {
                return this.cached;
            }

            if(null == this.entity.Prefab)
            {
                return this.cached;
            }

            this.cached = new GameObject("SPM_" + this.entity.Prefab.name);

            // DontSave keeps the generated object out of saved scenes, so it is rebuilt from this
            // data each time.
            this.cached.HideFlagsRecursive(HideFlags.DontSave);

            this.cached.transform.SetParent(parent);

            if(null != this.marker)
            {
                this.cached.transform.position = this.marker.position;
                this.cached.transform.rotation = this.marker.rotation;

                this.marker.Instantiate(this.cached);
            }

            // A disabled entry still gets a marker object, but it starts inactive.
            this.cached.SetActive(this.enabled);

            this.spawn = this.cached.AddComponent<SpawnPointMarker>();
            // Setting Data copies the entity, enabled and default flags into the new marker.
            this.spawn.Data = this;

            return this.cached;
        }

        public void Clear()
        {
            this.cached = null;
            this.spawn = null;
        }

        public static bool operator ==(SpawnPointData obj1, SpawnPointData obj2)
        {
            if(ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if(ReferenceEquals(obj1, null))
            {
                return false;
            }
            if(ReferenceEquals(obj2, null))
            {
                return false;
            }
            // Two null entries are handled by the reference check above; entries match on entity
            // and marker only, ignoring the enabled and default flags.
            return obj1.entity == obj2.entity && obj1.marker == obj2.marker;
        }
        public static bool operator !=(SpawnPointData obj1, SpawnPointData obj2)
        {
            return !(obj1 == obj2);
        }

        public override int GetHashCode()
        {
            return this.entity.GetHashCode() ^ this.marker.GetHashCode();
        }

        public bool Equals(SpawnPointData other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj)) return false;
            if(ReferenceEquals(this, obj)) return true;
            return obj.GetType() == this.GetType() && this.Equals(obj as SpawnPointData);
        }
    }
}
