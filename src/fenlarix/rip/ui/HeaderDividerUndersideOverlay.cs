/*
 * Shows or hides the overlay by enabling its Image; Show defaults to showing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class HeaderDividerUndersideOverlay : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        private void Start()
        {

        }

        public void Show(bool bShow = true)
        {
            _image.enabled = bShow;
        }
        public void Hide() { Show(false); }
    }
}
