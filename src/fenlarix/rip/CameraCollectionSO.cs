/*
 * A ScriptableObject asset that holds a serialized list of CameraData and its own EntityID, with
 * Guid read through from that ID.
 */
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "CameraCollection", menuName = "Scriptable Objects/Scene/CameraCollection", order = 1)]
    public sealed class CameraCollectionSO : ScriptableObject, IEntityID, ICollectionSO<CameraCollectionSO, CameraData>
    {
        [SerializeField]
        private List<CameraData> data = new List<CameraData>();

        [SerializeField]
        private EntityID id = new EntityID();

        public EntityID Id { get { return id; } }
        public Guid Guid { get { return id.Guid; } }
        /// <summary>
        /// Items returns the list itself, and the setter replaces it, so callers edit the asset's
        /// data directly.
        /// </summary>
        public List<CameraData> Items { get { return data; } set { data = value; } }
    }
}
