/*
 * Shows or hides one front-end screen by toggling its root object, and deselects the child menu's
 * buttons each time the screen is shown.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class FrontEndScreenController : MonoBehaviour
    {
        [SerializeField] private GameObject _screenRootGO;

        private MenuController _menuController;
        
        private void Awake()
        {
            // Fails early when the root reference is unset, since Show dereferences it.
            if (_screenRootGO == null)
            {
                throw new SystemException("Need to set root content GO reference!");
            }

            // May stay null, in which case Show only toggles the root.
            _menuController = this.gameObject.GetComponentInChildren<MenuController>();
        }

        public void Show()
        {
            Show(true);
        }
        
        public void Hide()
        {
            Show(false);
        }

        private void Show(bool bShow)
        {
            _screenRootGO.SetActive(bShow);

            if (bShow && _menuController)
            {
                _menuController.OnVisible();
            }
        }
    }
}
