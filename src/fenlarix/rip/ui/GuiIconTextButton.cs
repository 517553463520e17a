/*
 * Implements pointer click, enter and exit handlers with empty bodies, so these events reach this
 * object and do nothing. They are explicit, so they can only be called through the interfaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class GuiIconTextButton : MonoBehaviour, IPointerClickHandler,
                                                    IPointerEnterHandler,
                                                    IPointerExitHandler
    {

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
