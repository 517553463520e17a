/*
 * Component that shows a SaveData value in the inspector and exposes it read-only.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.savedata
{
    [Serializable]
    public sealed class DebugSaveData : MonoBehaviour
    {
        [SerializeField] private SaveData _saveData;

        public SaveData SaveData => _saveData;
    }
}
