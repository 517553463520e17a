using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Root codex asset listing every category.
    /// </summary>
    [CreateAssetMenu(fileName = "Codex", menuName = "Scriptable Objects/UI/Codex", order = 4)]
    public sealed class CodexSO : ScriptableObject
    {
        [SerializeField] CodexCategorySO[]      codexCategories;

        public CodexCategorySO[]  CodexCategories => codexCategories;  // accessed by the Game Code
    } // public class CodexSO : ScriptableObject
} // namespace fenlarix.rip.ui
