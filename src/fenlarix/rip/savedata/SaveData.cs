/*
 * Serializable save header holding one flag for whether a saved game exists.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.savedata
{
    [Serializable]
    public struct SaveData
    {
        [SerializeField] public bool savedGameExists;

        /// <summary>
        /// Copies the flag from another value.
        /// </summary>
        public SaveData(SaveData source) {
            savedGameExists = source.savedGameExists;
        }
    }
}
