/*
 * Serializable record of how often an interaction was completed, saved under that interaction's
 * Guid.
 */
using System;
using UnityEngine;
using fenlarix.rip.savedata;

namespace fenlarix.rip
{
    [Serializable]
    public sealed class InteractionSaveData
    {
        [SerializeField] private int timesCompleted;

        [SerializeField] private string _guidString;

        public int TimesCompleted
        {
            get => timesCompleted;
            set => timesCompleted = value;
        }

        public string GuidString => _guidString;

        public void Save(Guid guid)
        {
            // Stores the Guid as 32 hex digits without hyphens, so the JSON carries its own key
            // next to timesCompleted.
            _guidString = guid.ToString("N");
            var data = JsonUtility.ToJson(this);
            // Hands the JSON to SaveDataManager under the same Guid, with the flag set to true.
            Singleton<SaveDataManager>.Instance.AddJsonData(guid, data, true);
        }
    }
}
