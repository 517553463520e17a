/*
 * Asset holding one serialized EGuiViewState value, readable through State.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "GuiViewStateId", menuName = "Scriptable Objects/UI/GuiViewStateId", order = 1)]
    public class GuiViewStateIdSO : ScriptableObject
    {
        /// <summary>
        /// Private by default in C#, yet still editable in the Inspector through SerializeField.
        /// </summary>
        [SerializeField] EGuiViewState _state;

        public EGuiViewState State => _state;

        void Start()
        {
            
        }
    }  // public class GuiViewStateIdSO : ScriptableObject
}  // namespace fenlarix.rip.ui
