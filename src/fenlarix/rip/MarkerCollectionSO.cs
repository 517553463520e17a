/*
 * ScriptableObject asset holding the list of MarkerSO entries that MarkerManager reconciles scene
 * markers against.
 */
using System.Collections.Generic;

using UnityEngine;


// ----------------------------------------------------------------------------
namespace fenlarix.rip
{
    public sealed class MarkerCollectionSO : ScriptableObject
    {
        [SerializeField]
        List<MarkerSO> markers = new List<MarkerSO>();
        /// <summary>
        /// Returns the live list rather than a copy, so RemoveAll or Add calls made by callers
        /// change the asset's contents.
        /// </summary>
        public List<MarkerSO> Markers {
            get { return markers; }
        }

        static readonly string SO_PREFIX_STR = "MCSO";
        static readonly string PATH_PREFIX = "Assets/Prefabs/Interactions";
    }
}
