/*
 * While the pointer is over this element, it holds one input block in InputManager. The block is
 * released on pointer exit, or when the element is disabled while hovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace fenlarix.rip.ui
{
	public sealed class HudElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public void OnPointerEnter(PointerEventData eventData)
		{
			_isHovering = true;
			InputManager.IsInputEnabled = false;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_isHovering = false;
			InputManager.IsInputEnabled = true;
		}

		/// <summary>
		/// Releasing here keeps a block from staying counted when the element is hidden under the
		/// cursor.
		/// </summary>
		public void OnDisable()
		{
			if (_isHovering)
			{
				InputManager.IsInputEnabled = true;
			}
		}

		private bool _isHovering;
	}
}
