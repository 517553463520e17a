/*
 * Codex entry asset whose unlocked and new flags live in a CodexSaveData record keyed by its
 * EntityID. Each state change writes that record back at once through Save, while Load replaces
 * the in-memory record with the stored one for the same id.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "CodexData", menuName = "Scriptable Objects/UI/Codex Data", order = 2)]
    public sealed class CodexDataSO : ScriptableObject, IEntityID
    {
        private CodexSaveData saveData;

        [SerializeField] private string name;
        [SerializeField] private string description;
        [SerializeField] private Sprite image;
        [SerializeField] private CodexSaveData data;
        [SerializeField] private EntityID id = new EntityID();

        // Props
        public string Name          => name;
        public string Description   => description;
        public Sprite Image         => image;
        /// <summary>
        /// An auto-property that Unity does not serialize, so it holds only what code assigns at
        /// runtime.
        /// </summary>
        public ECodexCategory Category { get; set; }
        public EntityID Id => id;
        public bool IsUnlocked => data.IsUnlocked;
        public bool IsNew => data.IsNew;

        // Methods
        public void Lock()
        {
            data.IsUnlocked = false;

            Save();
        }

        public void Unlock()
        {
            // Unlocking also marks the entry as new, which stays set until MarkAsRead clears it.
            data.IsUnlocked = true;
            data.IsNew = true;

            Save();
        }

        public void MarkAsRead()
        {
            data.IsNew = false;

            Save();
        }

        public void Load()
        {
            // Overwrites the serialized record with the one loaded for this id, discarding any
            // unsaved changes.
            data = CodexSaveData.Load(id);
        }

        public void Save()
        {
            data.Save(id);
        }
    }  // public class CodexDataSO : ScriptableObject, IEntityID
}  // namespace fenlarix.rip.ui
