/*
 * Backs an exit-confirmation screen. Start caches the IButton found under the confirm and cancel
 * buttons. Confirm quits the application. Cancel deselects both cached buttons before asking the
 * FrontEndManager to show nextScreen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public class ExitGameScreen : MonoBehaviour
    {
        [SerializeField] private FrontEndScreenController nextScreen;
        [SerializeField] private Button ConfirmButton;
        [SerializeField] private Button CancelButton;

        private FrontEndManager _frontEndManager;
        private List<IButton> buttons = new List<IButton>();
        
        // Start is called before the first frame update
        void Start()
        {
            CacheButton(ConfirmButton);
            CacheButton(CancelButton);
        }

        private void CacheButton(Button button)
        {
            // The true argument includes inactive children when searching for the IButton.
            IButton buttonInterface = button.GetComponentInChildren<IButton>(true);
            buttons.Add(buttonInterface);
        }

        public void OnConfirmButton()
        {
            Application.Quit();
        }

        public void OnCancelButton()
        {
            // Looked up on each cancel rather than cached at Start.
            _frontEndManager = FindObjectOfType<FrontEndManager>();

            foreach (IButton buttonChecker in buttons)
            {
                buttonChecker.OnDeselected();
            }

            _frontEndManager.SetFrontEndScreen(nextScreen);
        }
    }
}

public sealed class ExtrasScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
