/*
 * Adapts an IInteractionIcon component on the same object to IInteractionGUI. Initialise passes
 * the point data to the icon and collects the distinct interactions. Enable and disable requests
 * are matched against the icon's entries by component wrapper, and the icon is shown or hidden
 * accordingly. The GUI type is always Multiple here.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace fenlarix.rip.ui
{
    public sealed class InteractionOptionsGUI : MonoBehaviour, IInteractionGUI
    {
        [SerializeField]
        private IInteractionIcon _interactionIcon;
        private InteractionGUIType _guiType = InteractionGUIType.Multiple;

        private List<IInteraction> _interactions = new List<IInteraction>();
        /// <summary>
        /// Returns a new array on each read, so callers cannot change the internal list.
        /// </summary>
        public IInteraction[] Interactions {
            get {
                return _interactions.ToArray();
            }
        }

        GameObject IInteractionGUI.GetGameObject() => gameObject;

        private void Awake()
        {
            var interactionList = transform.GetChild(0).gameObject;
            
            _interactionIcon = GetComponent<IInteractionIcon>();
        }

        /// <summary>
        /// Falls back to fetching the icon here as well as in Awake, in case Initialise runs before
        /// Awake. AddUnique keeps repeated components from being listed twice.
        /// </summary>
        public void Initialise(InteractionPointData interactionPointData)
        {
            if (_interactionIcon == null)
                _interactionIcon = GetComponent<IInteractionIcon>();

            _interactionIcon.Initialise(this, interactionPointData);

            foreach (var interactionData in interactionPointData.InteractionDataList)
            {
                _interactions.AddUnique(interactionData.InteractionComponent.Get());
            }
        }

        /// <summary>
        /// Shows the icon only when the interaction's wrapper matches one of the icon's entries.
        /// Interactions from other points are ignored.
        /// </summary>
        public void EnableInteraction(IInteraction interaction)
        {
            foreach (var interactionData in _interactionIcon.InteractionDataList)
            {
                if (interactionData.InteractionComponent == interaction.Wrapper)
                {
                    _interactionIcon.Show(interaction);
                    return;
                }
            }
        }
        /// <summary>
        /// Hides the icon only if no entry remains usable. The entry being disabled counts as
        /// usable only when it is complete and reusable. Other entries count when they are Active,
        /// or complete and reusable. For example, with X just completed and DisableAfterUse set,
        /// and Y neither active nor complete, all are disabled and Hide runs.
        /// </summary>
        public void DisableInteraction(IInteraction interaction)
        {
            var allInteractionsDisabled = true;
            
            foreach (var interactionData in _interactionIcon.InteractionDataList)
            {
                if (interactionData.InteractionComponent == interaction.Wrapper)
                {
                    if (interactionData.InteractionComponent.Complete &&
                        interactionData.InteractionComponent.DisableAfterUse == false)
                        allInteractionsDisabled = false;
                    continue;
                }
                
                if (interactionData.InteractionComponent.Active ||
                    (interactionData.InteractionComponent.Complete &&
                    interactionData.InteractionComponent.DisableAfterUse == false))
                {
                    allInteractionsDisabled = false;
                    break;
                }
            }

            if (allInteractionsDisabled)
            {
                _interactionIcon.Hide(interaction);
            }
        }

        public void EnableInteractionGui()
        {
            EnableInteractionGui(true);
        }

        public void DisableInteractionGui()
        {
            EnableInteractionGui(false);
        }

        private void EnableInteractionGui(bool bEnable)
        {
            gameObject.SetActive(bEnable);
        }

        public InteractionGUIType GetGuiType()
        {
            return _guiType;
        }
        
        public void Select(IInteraction interaction)
        {
            
        }
    }
}
