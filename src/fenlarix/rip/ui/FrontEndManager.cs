/*
 * Keeps at most one front-end screen visible. Start shows the start screen and blocks pausing for
 * as long as this manager exists, and SetFrontEndScreen hides the current screen before showing
 * the new one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class FrontEndManager : MonoBehaviour
    {
        [SerializeField] private FrontEndScreenController _startScreen;

        private FrontEndScreenController _currentFrontEndScreen;
        
        void Start()
        {
            SetFrontEndScreen(_startScreen);
            GameState.BlockPausing(this, true);
        }

        public void SetFrontEndScreen(FrontEndScreenController frontEndScreenController)
        {
            // Either the current or the new screen may be null; only the non-null side is hidden
            // or shown.
            if (_currentFrontEndScreen)
            {
                _currentFrontEndScreen.Hide();
            }

            _currentFrontEndScreen = frontEndScreenController;

            if (_currentFrontEndScreen)
            {
                _currentFrontEndScreen.Show();
            }
        }

        private void OnDestroy()
        {
            // Releases the pause block registered under this object in Start.
            GameState.BlockPausing(this, false);
        }
    }
}
