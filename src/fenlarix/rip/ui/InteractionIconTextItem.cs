/*
 * Fades one TextMeshPro label and its underline inside an interaction list and keeps the item in
 * step with its interaction component. Initialise subscribes to the component's active and
 * inactive events, derives the normal, highlighted and hidden colours, and leaves the item hidden
 * with IsEnabled false. If the interaction is inactive, it also deactivates the GameObject until
 * the interaction becomes active or starts. Pointer enter, exit and click reach the owning
 * InteractionListIcon only while IsEnabled is true, and Initialise and Reset both leave it false.
 * Fades are DOTween alpha tweens on unscaled time, and Show, Hide and Highlight kill the running
 * tweens first.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class InteractionIconTextItem : MonoBehaviour
    {
        [SerializeField, HideInInspector]
        private TextMeshProUGUI _text;

        [SerializeField]
        private Image _underlineImage;

        [SerializeField, HideInInspector]
        private InteractionIconAnimDataSO _animData;

        InteractionListIcon _interactionListIcon;

        private InteractionData _interactionData;

        public InteractionData InteractionData
        {
            get { return _interactionData; }
        }

        /// <summary>
        /// Gate for pointer events. Enable calls Reset, which clears this flag, so a reactivated
        /// item stays unresponsive until IsEnabled is set to true.
        /// </summary>
        private bool _isEnabled = false;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            // If the pointer is already over the item, OnEnter runs again, so an entry that
            // happened while the item was disabled reaches the list icon once it is enabled.
            // Setting false while hovering also calls OnEnter, which then returns without
            // forwarding.
            set
            {
                _isEnabled = value;
                if (_isHovering)
                {
                    OnEnter();
                }
            }
        }

        /// <summary>
        /// Records pointer presence even while disabled, so the IsEnabled setter can replay it;
        /// Reset clears it.
        /// </summary>
        private bool _isHovering;

        private Color normalTextColour;
        private Color highlightedTextColour;
        private Color hiddenTextColour;

        private Color normalUnderlineColour;
        private Color hiddenUnderlineColour;

        private Tweener textColourTweener;
        private Tweener underlineColourTweener;

        public void Initialise(InteractionIconAnimDataSO animData, InteractionData interactionData, InteractionListIcon interactionListIcon)
        {
            if (null == _text)
            {
                // The true argument makes the search include inactive children.
                _text = GetComponentInChildren<TextMeshProUGUI>(true);
            }

            if (null == _text || null == _underlineImage)
            {
                throw new SystemException("Check setup!");
            }

            _interactionListIcon = interactionListIcon;
            _interactionData = interactionData;

            // Removing before adding keeps a single subscription per handler when Initialise runs
            // again for the same component. Removing a handler that was never added does nothing.
            interactionData.InteractionComponent.OnInteractionBecameActive -= OnInteractionBecameActive;
            interactionData.InteractionComponent.OnInteractionBecameActive += OnInteractionBecameActive;

            interactionData.InteractionComponent.OnInteractionBecameInactive -= OnInteractionBecameInactive;
            interactionData.InteractionComponent.OnInteractionBecameInactive += OnInteractionBecameInactive;


            // Apply animation settings
            _animData = animData;
            // All three text colours copy the label's current colour and differ only in alpha.
            // Example: DeselectedItemAlpha 0.5 and SelectedItemAlpha 1 on a white label give
            // normal (1,1,1,0.5), highlighted (1,1,1,1) and hidden (1,1,1,0).
            normalTextColour = highlightedTextColour = hiddenTextColour = _text.color;
            normalTextColour.a = _animData.DeselectedItemAlpha;
            highlightedTextColour.a = _animData.SelectedItemAlpha;
            hiddenTextColour.a = 0f;

            normalUnderlineColour = hiddenUnderlineColour = _underlineImage.color;
            // The visible underline uses SelectedItemAlpha, so it matches the opacity of the
            // highlighted text.
            normalUnderlineColour.a = _animData.SelectedItemAlpha;
            hiddenUnderlineColour.a = 0f;
            SetText(_interactionData.Name);
            // Kills tweens, clears the enabled and hover flags and makes both graphics
            // transparent, so a freshly initialised item is invisible until Show.
            Reset();

            // Hide if not enabled
            if (!_interactionData.InteractionComponent.Active)
            {
                Disable();
                _interactionData.InteractionComponent.Get().OnInteractionStarted += OnInteractionStarted;
            }
        }

        public void OnInteractionStarted(IInteraction interaction)
        {
            Enable();
        }

        public void OnInteractionBecameActive(IInteraction interaction)
        {
            Enable();
        }

        public void OnInteractionBecameInactive(IInteraction interaction)
        {
            Disable();
        }

        private void SetText(string text)
        {
            _text.text = text;
        }

        /// <summary>
        /// Hover is recorded before the IsEnabled check, so the IsEnabled setter can replay it
        /// later.
        /// </summary>
        public void OnEnter()
        {
            _isHovering = true;
            if (!IsEnabled)
                return;

            _interactionListIcon.OnItemEnter(this);
        }

        public void OnExit()
        {
            _isHovering = false;
            if (!IsEnabled)
                return;

            _interactionListIcon.OnItemExit(this);
        }

        public void OnClick()
        {
            if (!IsEnabled)
                return;

            // A click only asks the list icon to select; the item itself tracks no selection.
            _interactionListIcon.Select();
        }

        public void Show<T>(TweenCallback<T> callback, T param)
        {
            Show(true, callback, param);
        }

        public void Hide<T>(TweenCallback<T> callback, T param)
        {
            Show(false, callback, param);
        }

        /// <summary>
        /// Showing fades the text to the normal alpha and leaves the underline as it is. Hiding
        /// fades both the text and the underline to 0. callback gets param when the text fade
        /// completes. Example: Hide(cb, 3) fades the text to alpha 0 over AlphaFadeInTime, then
        /// calls cb(3).
        /// </summary>
        private void Show<T>(bool bShow, TweenCallback<T> callback, T param)
        {
            float normalisedTime = bShow ? normalTextColour.a : hiddenTextColour.a;

            KillTweenerIfNotNull(textColourTweener);
            KillTweenerIfNotNull(underlineColourTweener);

            textColourTweener = DOTween.ToAlpha(() => _text.color, x => _text.color = x, normalisedTime, _animData.AlphaFadeInTime)
                .OnComplete(() => callback(param));
            textColourTweener.SetUpdate(true);

            if (!bShow)
            {
                underlineColourTweener = DOTween.ToAlpha(() => _underlineImage.color, x => _underlineImage.color = x, hiddenUnderlineColour.a, _animData.AlphaFadeInTime);
                underlineColourTweener.SetUpdate(true);
            }
        }

        /// <summary>
        /// Sets the highlighted text colour at once, with no tween; the underline is not touched.
        /// </summary>
        public void HighlightTextNoAnim()
        {
            _text.color = highlightedTextColour;
        }

        /// <summary>
        /// bHighlight true fades the text to SelectedItemAlpha and the underline to its visible
        /// alpha. False returns the text to DeselectedItemAlpha and the underline to 0. callback
        /// receives param when the text fade completes.
        /// </summary>
        public void Highlight<T>(bool bHighlight, TweenCallback<T> callback, T param)
        {
            float textAlpha = bHighlight ? highlightedTextColour.a : normalTextColour.a;
            float underlineAlpha = bHighlight ? normalUnderlineColour.a : hiddenUnderlineColour.a;

            KillTweenerIfNotNull(textColourTweener);
            KillTweenerIfNotNull(underlineColourTweener);

            textColourTweener = DOTween
                .ToAlpha(() => _text.color, x => _text.color = x, textAlpha, _animData.AlphaFadeInTime)
                .OnComplete(() => callback(param));
            textColourTweener.SetUpdate(true);

            underlineColourTweener = DOTween.ToAlpha(() => _underlineImage.color, x => _underlineImage.color = x, underlineAlpha, _animData.AlphaFadeInTime);
            underlineColourTweener.SetUpdate(true);
        }

        private void KillAllTweeners()
        {
            KillTweenerIfNotNull(textColourTweener);
            KillTweenerIfNotNull(underlineColourTweener);
            textColourTweener = underlineColourTweener = null;
        }

        /// <summary>
        /// Kill stops the tween without completing it, so its OnComplete does not run. The caller's
        /// reference to the tween is not cleared here.
        /// </summary>
        private void KillTweenerIfNotNull(Tweener tweener, bool complete = false)
        {
            if (tweener != null)
            {
                tweener.Kill();
            }
        }

        private void OnHighlightComplete()
        {
        }

        public void ShowUnderline()
        {
        }

        public void HideUnderline()
        {}

        /// <summary>
        /// Reactivates the GameObject with both graphics still transparent and IsEnabled false from
        /// Reset. The item needs a Show and IsEnabled set to true before it appears and responds.
        /// </summary>
        private void Enable()
        {
            Reset();
            gameObject.SetActive(true);
        }

        private void Disable()
        {
            Reset();
            gameObject.SetActive(false);
        }

        public void Reset()
        {
            // Tweens are killed first, so no running fade can overwrite the hidden colours set
            // below.
            KillAllTweeners();
            _isEnabled = false;
            _isHovering = false;

            _text.color = hiddenTextColour;
            _underlineImage.color = hiddenUnderlineColour;
        }
    } // InteractionIconTextItem
} // fenlarix.rip.ui
