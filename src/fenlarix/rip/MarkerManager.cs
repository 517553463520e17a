/*
 * Brings the Marker children of this object into line with a MarkerCollectionSO on Awake, in edit
 * mode as well as play mode. It first drops null entries from the collection. It then destroys
 * each child marker whose MarkerSO is not listed and instantiates a marker under this transform
 * for each listed MarkerSO that has no child.
 */
using System.Linq;
using UnityEngine;


namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // MarkerManager
    // Ensure entity markers exist on scene load
    // ------------------------------------------------------------------------
    [ExecuteInEditMode]
    public sealed class MarkerManager : MonoBehaviour
    {
        [SerializeField]
        MarkerCollectionSO collection = null;

        void Awake() {
            CheckMarkers();
        }

        /// <summary>
        /// Ensure markers exist for all entities in collection
        /// </summary>
        void CheckMarkers()
        {
            // Unity's bool conversion treats both an unassigned and a destroyed collection as
            // false.
            if (!collection) return;

            collection.Markers.RemoveAll(m => m == null);

            var markers = GetComponentsInChildren<Marker>();
            var existing =
                markers.Select(m => m.so).ToList();


            // Indices are used so that markers[i] stays paired with existing[i]. A child whose so
            // is null always ends up here, because the nulls were just removed from the list.
            var toDestroy =
                Enumerable.Range(0, existing.Count)
                .Where(i => !collection.Markers.Contains(existing[i]));
            // Evaluated lazily inside the second foreach, after the destroys. existing is a
            // separate list, so the destroys do not change it.
            var toCreate =
                collection.Markers.Where(m => !existing.Contains(m));

            foreach (var i in toDestroy) {
                Picker.Util.DestroyObject( markers[i].gameObject );
            }
            foreach (var m in toCreate) {
                m.Instantiate(transform);
            }
        }

    }
}
