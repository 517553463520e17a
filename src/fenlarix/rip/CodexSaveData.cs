/*
 * Serializable save record for one codex entry, holding its unlocked and new flags and the GUID
 * string of the entity it was saved under. Load and Save round-trip it as JSON through the
 * SaveDataManager singleton, keyed by an EntityID.
 */
using UnityEngine;
using fenlarix.rip.savedata;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class CodexSaveData
    {
        [SerializeField][HideInInspector]
        private string guidAsString;

        [SerializeField]
        private bool isUnlocked = false;

        [SerializeField]
        private bool isNew = false;
        
        public CodexSaveData()
        {
        }

        public bool IsUnlocked
        {
            get
            {
                return isUnlocked;
            }
            set
            {
                isUnlocked = value;
            }
        }

        public bool IsNew
        {
            set
            {
                isNew = value;
            }
            get
            {
                return isNew;
            }
        }
        
        public string GuidAsString
        {
            get { return guidAsString; }
        }
        
        /// <summary>
        /// Deserialises stored JSON when GetJsonData reports data for the id. If there is none, or
        /// deserialising gives null, it returns a fresh record with both flags false, so callers
        /// never receive null.
        /// </summary>
        public static CodexSaveData Load(EntityID id)
        {
            CodexSaveData collectableItemSaveData = null;
            string sJson = null;
            if (Singleton<SaveDataManager>.Instance.GetJsonData(id, out sJson))
            {
                collectableItemSaveData = JsonUtility.FromJson<CodexSaveData>(sJson);
            }

            if (collectableItemSaveData == null)
            {
                collectableItemSaveData = new CodexSaveData();
            }

            return (collectableItemSaveData);
        }

        public void Save(EntityID id)
        {
            // The GUID is copied in before serialising so the stored JSON names its owner.
            guidAsString = id.GuidAsString;

            string sJson = JsonUtility.ToJson(this);
            Singleton<SaveDataManager>.Instance.AddJsonData(id.Guid, sJson, true);
        }
    }
}
