/*
 * Fades an inventory picker item's text and image while a PickerScrollRect scrolls, driven by that
 * scroll rect's events. Initialise must run first: it binds the scroll start, update and complete
 * handlers, takes the item's data component, captures the base colours and applies the resting
 * look. During a scroll, each update maps the scroll percentage to a phase using the data's
 * thresholds, and the phase decides the two alphas. Completion restores the resting alpha and sets
 * the phase back to IN. The selection flag set by Select picks selected or deselected alphas, and
 * only a selected item shows its image at rest.
 */
using DG.Tweening;
using Picker;
using System;
using UnityEngine;
using UnityEngine.UI;
using static Picker.PickerScrollRect;

namespace fenlarix.rip.ui
{
    [RequireComponent(typeof(PickerItem))]
    public sealed class InventoryPickerItem : MonoBehaviour, IPickerItem
    {
        #region Enumerators

        /// <summary>
        /// UpdateAnimPhase only assigns IN, FADE_OUT, OUT and FADE_IN; NONE is the value before the
        /// first OnScrollComplete.
        /// </summary>
        private enum AnimPhase
        {
            IN,
            FADE_OUT,
            OUT,
            FADE_IN,
            MAX,
            NONE
        }

        #endregion

        #region Serializable Fields

        [SerializeField]
        private Image itemImage;

        [SerializeField]
        private Text itemText;

        #endregion

        #region Private Fields

        private AnimPhase animPhase = AnimPhase.NONE;

        /// <summary>
        /// Copies of the widgets' colours taken in Initialise; later code rewrites only their alpha
        /// and writes them back, so the RGB set in the inspector is kept.
        /// </summary>
        private Color imageColour;
        private Color textColour;

        private InventoryPickerItemData inventoryPickerItemData;

        private InventoryPickerController inventoryPickerController;

        private bool isSelected = false;

        #endregion

        #region Properties

        public IPickerItemController PickerItemController { get { return inventoryPickerController; } }

        private IPickerItem iPickerItem;

        /// <summary>
        /// Gives `this` typed as IPickerItem so the explicit interface methods below can be called
        /// and bound as event handlers.
        /// </summary>
        private IPickerItem IPickerItem
        {
            get
            {
                if (iPickerItem == null)
                {
                    iPickerItem = this;
                }

                return iPickerItem;
            }
        }

        #endregion

        #region Public Methods

        public void Initialise(IPickerItemController iPickerItemController, IPickerItemData iPickerItemData, PickerScrollRect pickerScrollRect)
        {
            inventoryPickerController = iPickerItemController as InventoryPickerController;
            if (null == inventoryPickerController)
            {
                Debug.LogError("No InventoryPickerController component found - check setup!");
                return;
            }

            // OnScrollUpdate is an explicit interface implementation, so it is reached through
            // IPickerItem to bind it as a delegate.
            pickerScrollRect.onScrollUpdate += IPickerItem.OnScrollUpdate;
            pickerScrollRect.onScrollToStart += IPickerItem.OnScrollStart;
            pickerScrollRect.onScrollToComplete += OnScrollCompleteCallback;

            inventoryPickerItemData = (InventoryPickerItemData)iPickerItemData;

            if (null == inventoryPickerItemData)
            {
                Debug.Log("Wrong item data type found, check setup!");
                return;
            }

            // Colours are captured before the first OnScrollComplete because that call overwrites
            // only the alpha.
            imageColour = itemImage.color;
            textColour = itemText.color;

            IPickerItem.OnScrollComplete();
        }

        /// <summary>
        /// Example with fade-out 0.1 to 0.3 and fade-in 0.7 to 0.9: at 0.2 the phase is FADE_OUT
        /// with progress (0.2 - 0.1) / 0.2 = 0.5; at 0.5 it is OUT; at 0.8 it is FADE_IN with
        /// progress 0.5.
        /// </summary>
        void IPickerItem.OnScrollUpdate(float fPercentage)
        {
            float fTextAlpha;

            float fImageAlpha = 0f;

            UpdateAnimPhase(fPercentage);

            switch (animPhase)
            {
                case AnimPhase.FADE_OUT:
                {
                    if (isSelected)
                    {
                        fTextAlpha = DOVirtual.EasedValue(inventoryPickerItemData.selectedFadeInAlpha, inventoryPickerItemData.fadeOutAlpha, (fPercentage - inventoryPickerItemData.fadeOutStartPercentage) / inventoryPickerItemData.FadeOutDuration, inventoryPickerItemData.fadeOutEaseType);
                    }
                    else
                    {
                        fTextAlpha = DOVirtual.EasedValue(inventoryPickerItemData.deselectedFadeInAlpha, inventoryPickerItemData.fadeOutAlpha, (fPercentage - inventoryPickerItemData.fadeOutStartPercentage) / inventoryPickerItemData.FadeOutDuration, inventoryPickerItemData.fadeOutEaseType);
                    }

                    // Min keeps the image from ever brightening during fade-out, so a deselected
                    // item whose image is at alpha 0 stays hidden.
                    fImageAlpha = Mathf.Min(itemImage.color.a, fTextAlpha);
                    break;
                }
                case AnimPhase.OUT:
                {
                    fImageAlpha = fTextAlpha = inventoryPickerItemData.fadeOutAlpha;
                    break;
                }
                // fImageAlpha stays 0 here, so the image remains invisible while the text fades
                // back in, until OnScrollComplete restores it.
                case AnimPhase.FADE_IN:
                {
                    if (isSelected)
                    {
                        fTextAlpha = DOVirtual.EasedValue(inventoryPickerItemData.fadeOutAlpha, inventoryPickerItemData.selectedFadeInAlpha, (fPercentage - inventoryPickerItemData.fadeInStartPercentage) / inventoryPickerItemData.FadeInDuration, inventoryPickerItemData.fadeInEaseType);
                    }
                    else
                    {
                        fTextAlpha = DOVirtual.EasedValue(inventoryPickerItemData.fadeOutAlpha, inventoryPickerItemData.deselectedFadeInAlpha, (fPercentage - inventoryPickerItemData.fadeInStartPercentage) / inventoryPickerItemData.FadeInDuration, inventoryPickerItemData.fadeInEaseType);
                    }
                    break;
                }
                // Also covers NONE, giving the resting alpha for the current selection.
                default: //AnimPhase.IN
                {
                    fTextAlpha = isSelected ? inventoryPickerItemData.selectedFadeInAlpha : inventoryPickerItemData.deselectedFadeInAlpha;

                    fImageAlpha = isSelected ? fTextAlpha : 0f;
                    break;
                }
            }
            
            imageColour.a = fImageAlpha;
            textColour.a = fTextAlpha;

            itemImage.color = imageColour;
            itemText.color = textColour;
        }

        /// <summary>
        /// Reapplies the stored text colour and forces FADE_OUT at once, before the next update
        /// recomputes the phase from the percentage.
        /// </summary>
        public void OnScrollStart()
        {
            itemText.color = textColour;
            animPhase = AnimPhase.FADE_OUT;
        }

        private void OnScrollCompleteCallback(PickerScrollRect pickerScrollRect)
        {
            IPickerItem.OnScrollComplete();
        }

        void IPickerItem.OnScrollComplete()
        {
            // A selected item rests at selectedFadeInAlpha for both widgets; a deselected one
            // shows its text at deselectedFadeInAlpha and hides its image.
            imageColour.a = textColour.a = isSelected ? inventoryPickerItemData.selectedFadeInAlpha : inventoryPickerItemData.deselectedFadeInAlpha;

            if (false == isSelected)
            {
                imageColour.a = 0f;
            }

            itemImage.color = imageColour;
            itemText.color = textColour;
            
            animPhase = AnimPhase.IN;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Thresholds are tested in ascending order, so the data must keep fadeOutStart &lt;=
        /// fadeOutEnd &lt;= fadeInStart &lt;= fadeInEnd for every phase to be reachable.
        /// </summary>
        private void UpdateAnimPhase(float fPercentage)
        {
            if (fPercentage < inventoryPickerItemData.fadeOutStartPercentage)
            {
                animPhase = AnimPhase.IN;
                return;
            }

            if (fPercentage < inventoryPickerItemData.fadeOutEndPercentage)
            {
                animPhase = AnimPhase.FADE_OUT;
                return;
            }

            if (fPercentage < inventoryPickerItemData.fadeInStartPercentage)
            {
                animPhase = AnimPhase.OUT;
                return;
            }

            if (fPercentage < inventoryPickerItemData.fadeInEndPercentage)
            {
                animPhase = AnimPhase.FADE_IN;
                return;
            }

            animPhase = AnimPhase.FADE_IN;

            return;
        }

        /// <summary>
        /// Forwards the selection to the controller; this depends on Initialise having found an
        /// InventoryPickerController.
        /// </summary>
        public void OnPickerItemSelectedCallback(PickerItem item)
        {
            inventoryPickerController.OnItemSelected(item);
        }

        /// <summary>
        /// Only stores the flag; nothing is redrawn until the next scroll update or completion.
        /// </summary>
        public void Select(bool bSelect)
        {
            isSelected = bSelect;
        }
        #endregion
    }

    /// <summary>
    /// Per-item settings read by InventoryPickerItem: the alphas are opacities, and the percentages
    /// are scroll positions from 0 to 1 that mark where each fade starts and ends.
    /// </summary>
    [System.Serializable]
    public sealed class InventoryPickerItemData : MonoBehaviour, IPickerItemData
    {
        #region Serializable Fields

        [SerializeField, Range(0f, 1f)]
        public float selectedFadeInAlpha;

        [SerializeField, Range(0f, 1f)]
        public float deselectedFadeInAlpha;

        [SerializeField, Range(0f, 1f)]
        public float fadeInStartPercentage;

        [SerializeField, Range(0f, 1f)]
        public float fadeInEndPercentage;

        [SerializeField, Range(0f, 1f)]
        public float fadeOutAlpha;

        [SerializeField, Range(0f, 1f)]
        public float fadeOutStartPercentage;

        [SerializeField, Range(0f, 1f)]
        public float fadeOutEndPercentage;

        #endregion


        public Ease fadeOutEaseType;
        public Ease fadeInEaseType;

        /// <summary>
        /// -1 marks "not yet computed"; each duration is worked out on first read and then cached,
        /// so later changes to the percentages are not picked up.
        /// </summary>
        private float fFadeOutDuration = -1f;
        private float fFadeInDuration = -1f;

        #region Properties

        /// <summary>
        /// For example, fadeOutStartPercentage 0.1 and fadeOutEndPercentage 0.3 give 0.2, which
        /// divides the offset into the fade to get a 0-to-1 progress.
        /// </summary>
        public float FadeOutDuration
        {
            get
            {
                if (-1f == fFadeOutDuration)
                {
                    fFadeOutDuration = fadeOutEndPercentage - fadeOutStartPercentage;
                }
                return fFadeOutDuration;
            }
        }

        public float FadeInDuration
        {
            get
            {
                if (-1f == fFadeInDuration)
                {
                    fFadeInDuration = fadeInEndPercentage - fadeInStartPercentage;
                }
                return fFadeInDuration;
            }
        }
        #endregion
    }

}
