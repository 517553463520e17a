/*
 * Asset wrapping one serialized GuiViewConfigData and passing element option lookups, state and
 * flags through to it.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "GuiViewConfigData", menuName = "Scriptable Objects/UI/GuiViewConfigData", order = 1)]
    public sealed class GuiViewConfigDataSO : ScriptableObject
    {
        [SerializeField] private GuiViewConfigData  _configData;

        // Methods
        public EGuiViewOption GetElementOption( EGuiViewElement element )
        {
            // Delegates entirely to the wrapped data; this asset adds no lookup logic of its own.
            return _configData.GetElementOption( element );
        }

        // Public Property
        public EGuiViewState State      => _configData.State;
        public uint Flags               => _configData.Flags;
        public GuiViewConfigData Data   => _configData;
    }
} // namespace fenlarix.rip.ui
