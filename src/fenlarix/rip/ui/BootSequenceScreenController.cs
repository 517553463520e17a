/*
 * Shows or hides one boot screen by toggling its root content object. Awake throws if that root is
 * not assigned, so Show and Hide can rely on it.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class BootSequenceScreenController : MonoBehaviour
    {
        [SerializeField] private GameObject _screenRootGO = null;

        private void Awake()
        {
            if (_screenRootGO == null)
                throw new System.SystemException("Need to set root content GO reference!");
        }

        public void Show()
        {
            this.Show(true);
        }

        public void Hide()
        {
            this.Show(false);
        }

        private void Show(bool bShow)
        {
            _screenRootGO.SetActive(bShow);
        }
    }
}
