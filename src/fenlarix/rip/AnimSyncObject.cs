/*
 * Serializable settings that tie a character and entity to animator states and an optional sync
 * marker. The marker and sync object are read through the marker asset, and both come back null
 * when no asset is assigned.
 */
using UnityEngine;

namespace fenlarix.rip {
    [System.Serializable]
    public sealed class AnimSyncObject {

        [HideInInspector]
        public GameObject character;
        public EntitySO entity;
        [SerializeField]
        private MarkerSO syncMarker;

        public string animState;

		[Tooltip("State in which the animator must be in for this Interaction to be considered complete.")]
		public string endAnimState;
		public bool  blocksMovement;
		public bool animateTransitions = false;

        /// <summary>
        /// The null-conditional yields null when no marker asset is set.
        /// </summary>
        public Marker marker => this.syncMarker?.Instance;

        public GameObject Sync {
            get {
                GameObject result = null;
                if (null == result && null != this.syncMarker && null != this.syncMarker.Root) {
                    result = this.syncMarker.Root;
                }

                return result;
            }
        }
    }
}
