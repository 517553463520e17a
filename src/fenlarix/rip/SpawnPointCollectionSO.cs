/*
 * Asset holding the SpawnPointData entries that a SpawnPoint turns into markers. SpawnPointData
 * and Items read and replace the same backing list, and the SpawnPoint back reference is set at
 * runtime rather than serialized.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class SpawnPointCollectionSO : ScriptableObject, ICollectionSO<SpawnPointCollectionSO, SpawnPointData>
    {
        [SerializeField]
        private List<SpawnPointData> spawnPointData = new List<SpawnPointData>();

        public SpawnPoint SpawnPoint { get; set; }

        public List<SpawnPointData> SpawnPointData
        {
            get => this.spawnPointData;
            set => this.spawnPointData = value;
        }

        public List<SpawnPointData> Items
        {
            get => this.spawnPointData;
            set => this.spawnPointData = value;
        }
    }
}
