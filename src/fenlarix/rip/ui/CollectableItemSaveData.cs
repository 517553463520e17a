/*
 * Serializable save record for a collectable's unlocked flag and owner GUID. It is stored as JSON
 * in the SaveDataManager singleton under an EntityID.
 */
using UnityEngine;
using fenlarix.rip.savedata;

namespace fenlarix.rip.ui
{
    [System.Serializable]
    public sealed class CollectableItemSaveData
    {
        [SerializeField]
        [HideInInspector]
        private string guidAsString;

        [SerializeField]
        private bool unlocked;

        public CollectableItemSaveData()
        {
        }
        
        public string GuidAsString
        {
            get { return guidAsString; }
        }

        public bool Unlocked
        {
            get { return unlocked; }
            set { unlocked = value; }
        }

        /// <summary>
        /// Falls back to a new record with unlocked false when no JSON exists or deserialising
        /// yields null, so the result is never null.
        /// </summary>
        public static CollectableItemSaveData Load(EntityID id)
        {
            CollectableItemSaveData collectableItemSaveData = null;
            string sJson = null;
            if (Singleton<SaveDataManager>.Instance.GetJsonData(id, out sJson))
            {
                collectableItemSaveData = JsonUtility.FromJson<CollectableItemSaveData>(sJson);
            }

            if (collectableItemSaveData == null)
            {
                collectableItemSaveData = new CollectableItemSaveData();
            }

            return (collectableItemSaveData);
        }

        public void Save(EntityID id)
        {
            // The GUID is stored before ToJson, which writes only the serialized fields: the GUID
            // and the unlocked flag.
            guidAsString = id.GuidAsString;

            string sJson = JsonUtility.ToJson(this);
            Singleton<SaveDataManager>.Instance.AddJsonData(id.Guid, sJson, true);
        }
    }
}
