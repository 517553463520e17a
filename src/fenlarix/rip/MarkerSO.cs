/*
 * MarkerData is plain serializable data for one marker. MarkerSO copies it in Init, keeping a
 * private deep clone and its own serialized name, id, pose and attach flag. Instantiate(Transform)
 * builds an unsaved GameObject named "MK_" plus the name at the stored world pose, then calls
 * Instantiate(GameObject). That overload adds a Marker pointing back at this MarkerSO and tags the
 * object when it is an attach point. The created root is cached, so repeated calls return the same
 * object for as long as it exists.
 */
using System;

using UnityEngine;
using TMPro;


// ----------------------------------------------------------------------------
namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // MarkerData
    // Data representation of marker
    // ------------------------------------------------------------------------
    [Serializable]
    public sealed class MarkerData : IData<MarkerData>
    {
        public EntityID id = new EntityID();
        public string name;
        public Vector3 rot;
        public Vector3 pos;
        public bool attachPoint;
    }
    // ------------------------------------------------------------------------
    // Marker SO
    // ------------------------------------------------------------------------
    [CreateAssetMenu(fileName = "MSO_",
                    menuName = "Scriptable Objects/Scene/MarkerSO",
                    order = 1)]
    public sealed class MarkerSO : ScriptableObject,
                                   IEntityID,
                                   IInitialisable<MarkerSO, MarkerData>,
                                   IBlueprintable<MarkerSO, Marker>

    {
#region data
        [SerializeField, HideInInspector]
        EntityID id = new EntityID();
        public EntityID Id {
            get { return id; }
        }

        /// <summary>
        /// This field is private and has no SerializeField, so Unity does not save it. The position
        /// and rotation setters write to it and to the serialized fields together.
        /// </summary>
        private MarkerData data = new MarkerData();
#endregion // data

#region representation
        [SerializeField]
        Vector3 rot = Vector3.zero;
        [SerializeField]
        Vector3 pos = Vector3.zero;
        public Vector3 position {
            get { return pos; }
            set { pos = data.pos = value; }
        }
        public Quaternion rotation {
            // rot holds Euler angles in degrees. The getter rebuilds the quaternion from them, and
            // the setter stores value.eulerAngles.
            get { return Quaternion.Euler(rot); }
            set { rot = data.rot = value.eulerAngles; }
        }

        [SerializeField]
        bool attachPoint = false;
#endregion // representation

        public Marker Instance {
            get { return marker; }
        }
        public GameObject Root {
            get { return cached; }
        }
        private Marker marker;
        private GameObject cached;

        public MarkerSO Init(MarkerData data)
        {
            // Deep-cloned so that later changes to the caller's MarkerData, or to its id, do not
            // reach this asset.
            this.data = data.DeepClone<MarkerData>();
            this.name = this.data.name;
            this.id = this.data.id.DeepClone<EntityID>();
            this.id.InitGuid();

            this.rot = this.data.rot;
            this.pos = this.data.pos;

            this.attachPoint = this.data.attachPoint;

            return this;
        }

        public GameObject Instantiate(Transform parent)
        {
            // Unity's bool check is false once the cached GameObject has been destroyed, so the
            // next call builds a fresh one.
            if (cached) {
                return cached;
            }

            cached = new GameObject("MK_"+this.name);
            // The DontSave flags keep the generated object out of saved scenes and builds. Because
            // of this, MarkerManager recreates the markers each time it wakes.
            cached.HideFlagsRecursive(
                HideFlags.DontSave |
                HideFlags.DontSaveInBuild |
                HideFlags.DontSaveInEditor );
            // The parent is set first. position and rotation are world-space, so the marker lands
            // at the stored pose whatever the parent's transform is.
            cached.transform.SetParent(parent);
            cached.transform.position = this.position;
            cached.transform.rotation = this.rotation;
            Instantiate(cached);
            return cached;
        }
        public void Instantiate(GameObject root)
        {
            // A caller may pass an existing object here, and it then becomes the cached root that
            // Instantiate(Transform) returns. Each call adds another Marker component to the root.
            if (this.cached != root) {
                this.cached = root;
            }

            marker = this.cached
                .AddComponent<Marker>();
            marker.so = this;

            var obj = marker
                .gameObject;

            if (this.attachPoint) {
                // Unity throws if this tag is not defined in the project's tag list.
                obj.tag = "GUIAttachPoint";
            }
        }
    }
}
