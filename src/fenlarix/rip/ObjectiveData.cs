/*
 * Holds one objective's saved progress (name, active, complete and new flags, plus the owning
 * entity's guid) and converts it to and from JSON in SaveDataManager using Unity's JsonUtility.
 * Load is static and returns a fresh default instance when nothing is stored for the id. Save
 * writes the guid into the record before serializing it.
 */
using System;
using fenlarix.rip.savedata;
using UnityEngine;

namespace fenlarix.rip
{
    [Serializable]
    public sealed class ObjectiveData
    {
        #region MEMBERS

        [SerializeField]
        private string name;

        [SerializeField]
        private string guidAsString;

        [SerializeField]
        private bool active;

        [SerializeField]
        private bool complete;

        /// <summary>
        /// Defaults to true, so an objective with no save data starts out as new.
        /// </summary>
        [SerializeField]
        private bool isNewObjective = true;

        #endregion

        #region  PROPERTIES

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool Complete
        {
            get { return complete; }
            // Completing an objective also clears IsNewObjective. Setting Complete back to false
            // leaves IsNewObjective unchanged.
            set
            {
                complete  = value;
                if ( complete )
                    IsNewObjective = false;
            }
        }

        public bool IsNewObjective
        {
            get { return isNewObjective; }
            set { isNewObjective = value; }
        }

        /// <summary>
        /// Only Save writes this field, so a record that Load built without stored data has a null
        /// guid until it is saved.
        /// </summary>
        public string GuidAsString
        {
            get { return guidAsString; }
        }

        #endregion

        #region METHODS

        public static ObjectiveData Load( EntityID id )
        {
            ObjectiveData data           = null;
            string        jsonTaskString = null;

            // try and find the save data
            if ( SaveDataManager.Instance.GetJsonData( id, out jsonTaskString ) )
                data = JsonUtility.FromJson<ObjectiveData>( jsonTaskString );
            // else there's no save data which is ok we just want save data to be made from default
            else
                data = new ObjectiveData( );

            return data;
        }

        public void Save( EntityID id )
        {
            guidAsString = id.GuidAsString;
            var jsonTaskString = JsonUtility.ToJson( this );
            // The record is keyed by id.Guid, and the same guid also travels inside the JSON in
            // string form.
            SaveDataManager.Instance.AddJsonData( id.Guid, jsonTaskString, true );
        }

        #endregion
    }
}
