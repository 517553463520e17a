/*
 * Per-slot pointer component: it keeps the id PotionsUI gives it, calls enter/exit callbacks with
 * that id and sends it to PotionEventManager on click. Until the id is set, it holds the enum's
 * default value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace fenlarix.rip.ui
{ 
    public class PotionsUIButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private PotionButtonId id;

        /// <summary>
        /// Write-only; only PotionsUI.RegisterButtonCallbacks sets it.
        /// </summary>
        public PotionButtonId ID
        {
            set
            {
                id = value;
            }
        }

        public void RegisterPointerEnterCallback(PotionsUIButtonCallback callback)
        {
            // Removing before adding means registering the same delegate again leaves just one
            // subscription.
            OnPointerEnter -= callback;
            OnPointerEnter += callback;
        }

        public void RegisterPointerExitCallback(PotionsUIButtonCallback callback)
        {
            OnPointerExit -= callback;
            OnPointerExit += callback;
        }

        private event PotionsUIButtonCallback OnPointerEnter;
        private event PotionsUIButtonCallback OnPointerExit;

        // from IPointerEnterHandler
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // With no subscriber, pointer events are ignored.
            if (null == OnPointerEnter)
            {
                return;
            }

            OnPointerEnter(id);
        }

        // from IPointerExitHandler
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (null == OnPointerExit)
            {
                return;
            }

            OnPointerExit(id);
        }

        public void OnClick()
        {
            // Clicks go straight to all manager listeners, not through PotionsUI.
            PotionEventManager.FireButtonPressEvent(id);
        }
    }

}
