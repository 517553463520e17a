/*
 * Finds a SettingsController under this object, including inactive ones, in Awake and initialises
 * it in Start, logging and skipping when none is found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class FrontEndSettingsScreen : MonoBehaviour
    {
        private SettingsController _settingsController;

        private void Awake()
        {
            _settingsController = GetComponentInChildren<SettingsController>(true);
        }

        void Start()
        {
            if (_settingsController == null)
            {
                Debug.Log($"SeetingsController component not found - check setup!");
                return;
            }

            _settingsController.Initialise();
        }
    }
}
