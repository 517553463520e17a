/*
 * Extends the UI Button with pointer enter and exit events that can be assigned in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#pragma warning disable 618


namespace fenlarix.rip.ui
{
	public sealed class InteractionPointButton : Button, IPointerEnterHandler, IPointerExitHandler
	{
		[Serializable]
		public class OnPointerEnterEvent : UnityEvent {}

		[Serializable]
		public class OnPointerExitEvent : UnityEvent  {}
	
		[SerializeField] private	 OnPointerEnterEvent	m_OnPointerEnter 	= new OnPointerEnterEvent();
		[SerializeField] private	 OnPointerExitEvent		m_OnPointerExit 	= new OnPointerExitEvent();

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
		/// Both handlers fire their events only while the button is active and interactable, and
		/// they do not call the base Selectable pointer handlers.
		/// </summary>
		public override void OnPointerEnter(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) {
				return;
			}

			m_OnPointerEnter.Invoke();
		}
	
		public override void OnPointerExit(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) {
				return;
			}

			m_OnPointerExit.Invoke();
		}

	}
}
