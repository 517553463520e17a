/*
 * A serializable identifier stored as a string, with a runtime Guid parsed from it on demand.
 * InitGuid creates a new Guid when the string is empty or can't be parsed. Restore applies a given
 * string first and then calls InitGuid. Both return true when the stored string changed. Save
 * writes the id's JSON to the save data manager under the given guid.
 */
using System;
using UnityEngine;

namespace fenlarix.rip {
    [Serializable]
    public sealed class EntityID {
        [SerializeField]
        [ShowInInspector]
        private string guidAsString;

        /// <summary>
        /// Not serialized; rebuilt from guidAsString by the Guid getter or by InitGuid.
        /// </summary>
        [NonSerialized]
        private Guid guid;

        public EntityID() {

        }

        public string GuidAsString => guidAsString;

        public Guid Guid {
            get {
                // Empty also means "not yet parsed", so the first read parses the string or
                // creates a new Guid.
                if (guid == Guid.Empty) {
                    InitGuid();
                }
                return guid;
            }
        }

        public bool Restore(string init) {
            bool dirty = false;
            // A null or empty init, or one equal to the current string, leaves the string alone,
            // and dirty then reflects only InitGuid.
            if (!string.IsNullOrEmpty(init) && init != guidAsString) {
                guidAsString = init;
                dirty = true;
            }
            dirty |= InitGuid();
            return dirty;
        }

        public bool InitGuid() {
            bool dirty = false;
            // shared so needs guid
            if (string.IsNullOrEmpty(guidAsString)) {
                guid = Guid.NewGuid();
                guidAsString = guid.ToString("N"); // formatted as 00000000000000000000000000000000 
                Debug.LogWarningFormat("Created new Guid! {0}", guidAsString);
                dirty = true;
            } else {
                try {
                    guid = new Guid(guidAsString);
                } catch (FormatException ex) {
                    Debug.LogErrorFormat("Failed to generate Guid: {0} {1}", guidAsString, ex.ToString());
                    guid = Guid.NewGuid();
                    guidAsString = guid.ToString("N"); // formatted as 00000000000000000000000000000000 
                    dirty = true;
                }
            }
            return dirty;
        }

        public void Load() {
        }

        public void Save(Guid guid) {
            // Overwrites the stored string with the given guid before serializing. The JSON
            // therefore carries that guid through guidAsString, since the non-serialized guid
            // field is left out.
            guidAsString = guid.ToString("N");
            string json = JsonUtility.ToJson(this);
            Singleton<fenlarix.rip.savedata.SaveDataManager>.Instance.AddJsonData(guid, json, true);
        }
    }
}
