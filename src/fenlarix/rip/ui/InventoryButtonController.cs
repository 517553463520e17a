/*
 * Drives the HUD's inventory button. It shows or hides the button when the HUD raises its
 * inventory enabled and disabled events, and lights a highlight while the pointer is over it. A
 * click plays a sound and opens the inventory. The icon can also blink between the normal and
 * new-item sprites to flag new items, timed by a countdown in _blinkDuration that
 * ShowNewInventoryIcon and re-enabling restart and that HideNewInventoryIcon or disabling stop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public class InventoryButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject             _buttonGO;
        [SerializeField] private Image                  _iconImage;
        [SerializeField] private Image                  _highlightImage;
        [SerializeField] private Sprite                 _inventoryIcon;        
        [SerializeField] private Sprite                 _newInventoryItemIcon;        

        [SerializeField] private float                  _newIconBlinkRate;
        /// <summary>
        /// Seconds left until the next icon swap; it counts down only while _showNewIcon is set.
        /// </summary>
        private float                                   _blinkDuration;        
        private bool                                    _showNewIcon;
        
        private Color _visibleColour;
        private Color _hiddenColour;            

        void Awake()
        {
            // The colour set on the highlight image in the editor becomes the hover colour, and
            // the hidden colour is the same with alpha 0.
            _visibleColour = _highlightImage.color;
            _hiddenColour = _visibleColour;
            _hiddenColour.a = 0.0f;            

            _highlightImage.color = _hiddenColour;
            
            // Subscribing in Awake means the HUD singleton must already exist when this component
            // wakes.
            Singleton<HUD>.Instance.OnInventoryEnabled += OnInventoryEnabled;
            Singleton<HUD>.Instance.OnInventoryDisabled += OnInventoryDisabled;
        }


        void Start()
        {
        }

        void Update()
        {
            if(!_showNewIcon)
            {
                return;
            }

            if(_blinkDuration >= 0.0f)
            {
                // Unscaled time keeps the blink going while the game is paused with a zero time
                // scale; e.g. with a rate of 0.5 the icon swaps about every half second.
                _blinkDuration -= Time.unscaledDeltaTime;
                if(_blinkDuration <= 0.0f)
                {
                    BlinkIcon();
                    _blinkDuration = _newIconBlinkRate;
                }
            }
            else
            {
                _blinkDuration = _newIconBlinkRate;
            }
        }
        
        private void BlinkIcon()
        {
            // Any sprite other than the normal icon is replaced by the normal icon, so repeated
            // calls alternate the two sprites.
            _iconImage.sprite = (_iconImage.sprite == _inventoryIcon) ? _newInventoryItemIcon : _inventoryIcon;
        }

        public void OnClick()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_INVENTORY_ICON_SELECT, this.gameObject);
            Singleton<HUD>.Instance.ShowInventory();
        }

        public void OnInventoryEnabled()
        {            
            OnInventoryEnabled(true);
        }

        public void OnInventoryDisabled()
        {
            OnInventoryEnabled(false);
        }

        public void ShowNewInventoryIcon()
        {
            _showNewIcon = true;
            _blinkDuration = _newIconBlinkRate;
            BlinkIcon();
        }

        public void HideNewInventoryIcon()
        {
            _showNewIcon = false;            
            _blinkDuration = 0.0f;
            _iconImage.sprite = _inventoryIcon;
        }

        private void OnInventoryEnabled(bool bEnabled)
        {
            if(!bEnabled)
            {
                _highlightImage.color = _hiddenColour;
            }
            // Re-enabling with a pending new item shows the new-item icon and restarts the
            // countdown; every other case resets to the normal icon.
            if(bEnabled && _showNewIcon)
            {
                _blinkDuration = _newIconBlinkRate;                    
                _iconImage.sprite = _newInventoryItemIcon;    
            }
            else
            {
                _blinkDuration = 0.0f;                    
                _iconImage.sprite = _inventoryIcon;    
            }

            _buttonGO.SetActive(bEnabled);
            _iconImage.gameObject.SetActive(bEnabled);
        }

        #region IPointerEnterHandler implementation
        public void OnPointerEnter(PointerEventData eventData)
        {            
            AkSoundEngine.PostEvent(AkEventId.PLAY_INVENTORY_ICON_SELECT, this.gameObject);
            _highlightImage.color = _visibleColour;
        }
        #endregion

        #region IPointerExitHandler implementation
        public void OnPointerExit(PointerEventData eventData)
        {
            _highlightImage.color = _hiddenColour;
        }
        #endregion
    }
}
