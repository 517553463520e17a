/*
 * Wraps the Image used as an inventory background so callers can swap its sprite and show or hide
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(Image))]
    public sealed class InventoryBackgroundImage : MonoBehaviour
    {
        private Image                                   backgroundImage;
        
        /// <summary>
        /// Hiding only zeroes alpha and leaves the object active and the sprite assigned, so
        /// ShowImage restores it at once; the white tint draws the sprite in its own colours.
        /// </summary>
        private readonly Color                          visibleColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        private readonly Color                          hiddenColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        private void Awake()
        {            
            backgroundImage = GetComponentInChildren<Image>();
        }

        public void SetImage(Sprite sprite)
        {
            backgroundImage.sprite = sprite;
        }

        public void ShowImage()
        {
            backgroundImage.color = visibleColour;
        }
        
        public void HideImage()
        {
            backgroundImage.color = hiddenColor;
        }
    }
}
