/*
 * Asset grouping codex entries under one category value and a display name, read by game code
 * through getters.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "CodexCategory", menuName = "Scriptable Objects/UI/Codex Category", order = 3)]
    public sealed class CodexCategorySO : ScriptableObject
    {
        [SerializeField] ECodexCategory                                     _category;
        /// <summary>
        /// This field hides the inherited Object.name, so Name returns this serialized string, not
        /// the asset's own name.
        /// </summary>
        [SerializeField] private string                                     name;
        [SerializeField] private CodexDataSO[]                                codexDataItems;                     // accessed by the Game Code

        public string       Name                                    => name;
        /// <summary>
        /// Returns the serialized array itself, so edits through it change the asset's data.
        /// </summary>
        public CodexDataSO[]   CodexDataItems   => codexDataItems;
        public ECodexCategory Category => _category;
    } // public class CodexCategorySO : ScriptableObject
} // namespace fenlarix.rip.ui
