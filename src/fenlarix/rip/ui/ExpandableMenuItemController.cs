/*
 * Toggles an expandable menu item on the same object between expanded and contracted, and plays a
 * rollover sound when the pointer enters. Awake applies the item's current state once, and
 * disabled items ignore both that setup and clicks. CreateController reuses or adds this
 * controller for an item that has none.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;

namespace fenlarix.rip.ui
{

    [RequireComponent(typeof(IExpandableMenuItem))]
    public sealed class ExpandableMenuItemController : MonoBehaviour, IPointerEnterHandler
    {

        private IExpandableMenuItem menuItem;

        /// <summary>
        /// Throws unless the item is a MonoBehaviour, and reuses an existing component before
        /// adding one.
        /// </summary>
        public static void CreateController(IExpandableMenuItem menuItem)
        {

            if (null == menuItem.Controller)
            {

                MonoBehaviour mb = menuItem as MonoBehaviour;
                if (mb)
                {

                    ExpandableMenuItemController controller = mb.GetComponent<ExpandableMenuItemController>();
                    if (controller)
                    {

                        menuItem.Controller = controller;

                    }
                    else
                    {

                        menuItem.Controller = mb.gameObject.AddComponent<ExpandableMenuItemController>();

                    }
                }
                else
                {

                    throw new SystemException("IExpandableMenuItem must inherit from MonoBehaviour - check setup!");

                }
            }
        }
        /// <summary>
        /// Reports false until Awake has found the item.
        /// </summary>
        public bool IsExpanded { get { return menuItem != null ? menuItem.IsExpanded : false; } }

        private void Awake()
        {

            menuItem = GetComponent<IExpandableMenuItem>();

            Intialise();
        }

        /// <summary>
        /// Re-applies the item's own expanded flag so its visuals match its state before first use.
        /// </summary>
        private void Intialise()
        {

            if (false == menuItem.IsEnabled) { return; }

            if (menuItem.IsExpanded)
            {

                menuItem.Expand();

            }
            else
            {

                menuItem.Contract();

            }
        }

        /// <summary>
        /// Flips the state: an expanded item contracts and a contracted one expands.
        /// </summary>
        public void OnClick()
        {


            if (false == menuItem.IsEnabled) { return; }

            if (menuItem.IsExpanded)
            {

                menuItem.Contract();

            }
            else
            {

                menuItem.Expand();

            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

            AkSoundEngine.PostEvent(AkEventId.PLAY_CODEX_SUB_MENU_ROLLON, gameObject);
        }

    }
}
