/*
 * Scene component that points back at the MarkerSO it was built from; because of ExecuteInEditMode
 * it also runs in edit mode.
 */
using UnityEngine;


namespace fenlarix.rip
{
    // ------------------------------------------------------------------------
    // Marker
    // ------------------------------------------------------------------------
    [ExecuteInEditMode]
    public sealed class Marker : MonoBehaviour, IInstance<Marker, MarkerSO>
    {
        [SerializeField]
        MarkerSO markerSO = null;
        /// <summary>
        /// Data and so both read and write the same serialized markerSO field, so either name gives
        /// the same reference.
        /// </summary>
        public MarkerSO Data {
            get { return so; }
            set { so = value; }
        }
        public MarkerSO so {
            get { return markerSO; }
            set { markerSO = value; }
        }
    }
}
