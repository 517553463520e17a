/*
 * Builds and keeps a set of SpawnPointMarker child objects from a SpawnPointCollectionSO asset,
 * both in the editor and during play. Each SpawnPointData entry in the collection creates its own
 * marker object under this transform, and the markers list is then rebuilt from the children
 * actually present. SummonEntities rescans the children, destroys stray or duplicate markers, asks
 * each remaining marker to spawn its entity and, during play, hands the collected entities to the
 * ActorList singleton. Assigning a different Collection destroys the old markers before building
 * new ones, and InitialiseMarkers gives the collection a back reference to this spawn point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Object = UnityEngine.Object;

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class SpawnPoint : MonoBehaviour
    {
        /// <summary>
        /// Source of marker entries; when it is null, AddMarkers does nothing and HasMarkers is
        /// false.
        /// </summary>
        [SerializeField] private SpawnPointCollectionSO spawnPointData;

        [SerializeField]
        private bool considerForDefaultSpawn = true;

        /// <summary>
        /// Cached marker components, rebuilt from the children after markers are added and before
        /// spawning, so it can differ from the hierarchy between those points.
        /// </summary>
        private List<SpawnPointMarker> markers = new List<SpawnPointMarker>();

        public SpawnPointCollectionSO Collection
        {
            get => this.spawnPointData;
            // Assigning the asset already held does nothing; any other value, null included,
            // replaces all existing markers through RefreshCollection.
            set
            {
                if(this.spawnPointData == value)
                {
                    return;
                }

                this.spawnPointData = value;

                this.RefreshCollection();
            }
        }

        /// <summary>
        /// Uses Unity object truthiness, so a destroyed collection asset counts as absent just like
        /// a null one.
        /// </summary>
        public bool HasMarkers => this.spawnPointData && this.spawnPointData.SpawnPointData.Count > 0;

        public bool ConsiderForDefaultSpawn => this.considerForDefaultSpawn;

        void Awake()
        {
            // During play, reading Instance only makes sure the SpawnOnSceneLoadActivator
            // singleton exists before markers are built; the value itself is discarded.
            if(Application.isPlaying)
            {
                var _ = Singleton<SpawnOnSceneLoadActivator>.Instance;
            }

            this.InitialiseMarkers();
        }

        void OnEnable()
        {
        }

        public void OnDisable()
        {
        }

        void OnValidate()
        {
        }

        public void RefreshCollection()
        {
            // Clearing first destroys the markers built for the previous collection; AddMarkers
            // then creates the new ones.
            this.ClearMarkers();
            this.AddMarkers();
        }

        public void Refresh() => this.Refresh(false);

        /// <summary>
        /// Adds markers without clearing; SpawnPointData.Instantiate returns its existing object
        /// when it is already parented here, so repeated calls do not duplicate markers for the
        /// same entry.
        /// </summary>
        public void Refresh(bool force)
        {
            this.AddMarkers();
        }

        public void InitialiseMarkers()
        {
            if(this.spawnPointData)
            {
                this.spawnPointData.SpawnPoint = this;
            }

            this.AddMarkers();
        }

        public void SummonEntities()
        {
            this.markers.Clear();
            // Rescans the hierarchy, inactive children included, instead of trusting the cached
            // list, so markers added or removed since the last AddMarkers are seen.
            this.markers.AddRange(this.GetComponentsInChildren<SpawnPointMarker>(true));

            this.CleanMarkers();

            // Every remaining marker's entity is collected, including markers whose Spawn returned
            // null because they were inactive, occupied or dormant.
            var entities = new List<EntitySO>(this.markers.Count);
            foreach(var marker in this.markers)
            {
                marker.Spawn();
                entities.Add(marker.Entity);
            }

            if(Application.isPlaying)
            {
                var actorList = Singleton<ActorList>.Instance;
                if(actorList)
                {
                    actorList.AddEntities(entities);
                }
            }
        }

        SpawnPointMarker GetMarker(EntitySO entity) => this.GetMarker(m => m.Entity == entity);

        /// <summary>
        /// Returns the first unoccupied marker that matches; occupied markers are skipped, and null
        /// means none fit.
        /// </summary>
        SpawnPointMarker GetMarker(Func<SpawnPointMarker, bool> comparator)
        {
            foreach(var marker in this.markers)
            {
                if(marker.Occupied)
                {
                    continue;
                }

                if(comparator(marker))
                {
                    return marker;
                }
            }

            return null;
        }

        public void ClearMarkers()
        {
            foreach(var marker in this.markers)
            {
                // Skips entries whose objects were already destroyed, which Unity's == treats as
                // null.
                if(null == marker)
                {
                    continue;
                }

                SpawnPoint.DeleteMarker(marker);
            }

            this.markers.Clear();
        }

        static void DeleteMarker(SpawnPointMarker marker)
        {
            if(Application.isPlaying)
            {
                // Detach first so the object no longer counts as a marker of this spawn point
                // while its destruction is pending.
                marker.transform.SetParent(null);
            }
            Picker.Util.DestroyObject(marker.gameObject);
        }

        void AddMarkers()
        {
            // An inactive spawn point creates nothing; its markers are built only by a later call
            // made while it is active.
            if(!this.gameObject.activeInHierarchy)
            {
                return;
            }

            if(null == this.spawnPointData)
            {
                return;
            }

            foreach(var data in this.spawnPointData.SpawnPointData)
            {
                // The return value is not needed because the list is refreshed from the children
                // below, which also picks up objects an entry returned from its cache.
                _ = data.Instantiate(this.transform);
            }

            this.markers.Clear();
            this.markers.AddRange(this.GetComponentsInChildren<SpawnPointMarker>(true));
        }

        /// <summary>
        /// Keeps a marker only if its data's Root is the marker's own object and no earlier marker
        /// used an equal SpawnPointData. Example: two markers whose data share the same entity and
        /// marker asset compare equal through SpawnPointData ==, so the second is destroyed; a
        /// leftover object whose data now points at a newer Root is destroyed as well.
        /// </summary>
        void CleanMarkers()
        {
            var markersTemp = new List<SpawnPointMarker>(this.markers.Count);
            var dataFound = new List<SpawnPointData>(this.markers.Count);
            foreach(var marker in this.markers)
            {
                if(marker.Data.Root != marker.gameObject || dataFound.Contains(marker.Data))
                {
                    SpawnPoint.DeleteMarker(marker);
                    continue;
                }

                markersTemp.Add(marker);
                dataFound.Add(marker.Data);
            }

            this.markers = markersTemp;
        }

        void Reset()
        {
            // Unity calls Reset when the component is added or reset; it places the spawn point at
            // the world origin with no rotation.
            this.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
        }

        void ResetMarkers()
        {
            // Marks every cached marker free, so GetMarker can return them again.
            foreach(var marker in this.markers)
            {
                marker.Occupied = false;
            }
        }
    }
}
