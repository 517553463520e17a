using UnityEngine;

/// <summary>
/// Basic scene data asset, storing different info for each specific location in the game world.
/// </summary>
namespace fenlarix.rip.ui
{
    [CreateAssetMenu(fileName = "SceneData", menuName = "Scriptable Objects/UI/Scene Data", order = 1)]
    public sealed class SceneDataSO : ScriptableObject
    {
        /// <summary>
        /// Must match the scene's name in the build for loading to find it.
        /// </summary>
        [SerializeField] string _sceneName;                                 // scene name to load
        /// <summary>
        /// Passed through localisation to get the displayed name, not shown as is.
        /// </summary>
        [SerializeField] string _menuName;                                  // localisation key
        [SerializeField] TimeOfDaySO _timeOfDay;

        public string SceneName => _sceneName;
        public string MenuName => _menuName;
        public TimeOfDaySO TimeOfDay => _timeOfDay;
    }
}
