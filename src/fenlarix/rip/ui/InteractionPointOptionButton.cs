/*
 * Extends the UI Button with inspector-assignable events raised when the pointer enters or leaves.
 * They fire only while the button is active and interactable. The overrides do not call Button's
 * own enter and exit handling, so its highlight behaviour is not run here.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class InteractionPointOptionButton : Button, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class OnPointerEnterEvent : UnityEvent { };
        [SerializeField]
        private OnPointerEnterEvent m_OnPointerEnter = new OnPointerEnterEvent();

        [Serializable]
        public class OnPointerExitEvent : UnityEvent { };

        [SerializeField]
        private OnPointerExitEvent m_OnPointerExit = new OnPointerExitEvent();


        public OnPointerEnterEvent onPointerEnter
        {
            get { return m_OnPointerEnter; }
            set { m_OnPointerEnter = value; }
        }

        public OnPointerExitEvent onPointerExitEvent
        {
            get { return m_OnPointerExit; }
            set { m_OnPointerExit = value; }
        }

        /// <summary>
        /// Without this guard, a disabled or non-interactable button would still raise the event.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnPointerEnter.Invoke();
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnPointerExit.Invoke();
        }
    }
}
