using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip {
    public sealed class ExportMeshMarker : MonoBehaviour {
        [SerializeField]
        private bool AddMarkersToMeshlessChildren = true;

        private List<GameObject> markerList = new List<GameObject>();

        void Start() {

        }

        void Update() {

        }
    }
}
