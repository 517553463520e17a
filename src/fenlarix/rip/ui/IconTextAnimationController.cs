/*
 * Fades one text entry and its underline in an interaction list, using DOTween alpha tweens that
 * run on unscaled time so they still play when Time.timeScale is 0. Awake makes both graphics
 * transparent. Initialise must then run: it builds the target colours from the text's RGB and the
 * animation data, sets the label and turns hover input on. Show fades the text in, pointer enter
 * and exit fade the highlight in and out, and Reset hides both graphics at once and turns hover
 * input off. Each new fade first kills the previous tweens, so an older fade never competes with a
 * newer one.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [Serializable]
    public sealed class IconTextAnimationController : MonoBehaviour
    {
        [SerializeField, HideInInspector]
        private Text _text;

        [SerializeField]
        private Image _underlineImage;

        [SerializeField, HideInInspector]
        private InteractionIconAnimDataSO _animData;

        [SerializeField]
        private Button _button;

        private IInteractionIcon interactionListIcon;

        private Interaction.InteractionType interactionType;

        private float selectedAlpha;
        private float deselectedAlpha;
        /// <summary>
        /// Target colours built in Initialise. The three text colours share the text's RGB and
        /// differ only in alpha; the hidden underline colour keeps the underline's own RGB.
        /// </summary>
        private Color selectedColour;
        private Color deselectedColour;
        private Color hiddenTextColour;
        private Color hiddenUnderlineColour;
        /// <summary>
        /// Handles to the latest tweens, kept so KillAnims can stop them before a new fade starts;
        /// KillAnims sets them to null.
        /// </summary>
        private Tweener textAlphaTweener;
        private Tweener underlineAlphaTweener;
        private InteractionData interactionData;

        private bool isInputEnabled;
        /// <summary>
        /// When false, hover events change nothing, and Highlight(callback) snaps the text to the
        /// selected colour instead of tweening.
        /// </summary>
        private bool isHighlightEnabled = true;

        public bool HighlightEnabled
        {
            get { return isHighlightEnabled; }
            set { isHighlightEnabled = value; }
        }

        public InteractionData InteractionData
        {
            get { return interactionData; }
        }

        private void Awake()
        {
            // Falls back to the first child Text. A missing text or underline after that throws,
            // because every fade below writes both colours.
            if (null == _text)
            {
                _text = GetComponentInChildren<Text>();
            }

            if (null == _text || null == _underlineImage)
            {
                throw new SystemException("Check setup!");
            }

            // Zeroes the alpha but keeps the RGB, so nothing shows until Show or a highlight fades
            // the alpha up.
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 0);
            _underlineImage.color = new Color(_underlineImage.color.r, _underlineImage.color.g, _underlineImage.color.b, 0);
        }

        public void Initialise(InteractionIconAnimDataSO animData, InteractionData interactionData, IInteractionIcon interactionListIcon)
        {
            if (null == _text)
            {
                _text = GetComponentInChildren<Text>();
            }

            // GetComponentInChildren also checks this GameObject itself, so an Image here takes
            // precedence over one on a child.
            if (null == _underlineImage)
            {
                _underlineImage = GetComponentInChildren<Image>();
            }

            // Only the text's RGB is used, not its current alpha. Example: a white label with
            // SelectedItemAlpha 1 and DeselectedItemAlpha 0.4 gives selected (1,1,1,1), deselected
            // (1,1,1,0.4) and hidden (1,1,1,0).
            selectedColour = new Color(_text.color.r, _text.color.g, _text.color.b, animData.SelectedItemAlpha);
            deselectedColour = new Color(_text.color.r, _text.color.g, _text.color.b, animData.DeselectedItemAlpha);
            hiddenTextColour = new Color(_text.color.r, _text.color.g, _text.color.b, 0f);
            hiddenUnderlineColour = new Color(_underlineImage.color.r, _underlineImage.color.g, _underlineImage.color.b, 0f);

            this.interactionData = interactionData;
            this.interactionListIcon = interactionListIcon;
            _animData = animData;

            // The cached type is what OnEnter hands to the list icon when the pointer enters.
            interactionType = this.interactionData.InteractionType;
            SetText(this.interactionData.Name);
            isInputEnabled = true;
        }

        private void SetText(string text)
        {
            _text.text = text;
        }

        public void Show(TweenCallback<int> callback, int nextIndex, float delay)
        {
            KillAnims();

            // Fades the text alpha from its current value to the deselected alpha after delay
            // seconds, then hands nextIndex back through callback. The underline is left as it is.
            textAlphaTweener = DOTween.ToAlpha(() => _text.color, x => _text.color = x, deselectedColour.a, _animData.AlphaFadeInTime)
                .SetDelay(delay)
                .OnComplete(() => callback(nextIndex));
            textAlphaTweener.SetUpdate(true);
        }

        public void Hide(TweenCallback callback)
        {

        }

        public void Highlight(TweenCallback callback)
        {
            if (isHighlightEnabled)
            {
                // Both tweens use AlphaFadeInTime, so the returned underline tween finishes when
                // the whole highlight does.
                var tweener = Highlight();
                tweener.OnComplete(callback);
            }
            else
            {
                // No tween runs here and only the text colour changes; the underline keeps its
                // current alpha.
                _text.color = selectedColour;
            }
        }

        private Tweener Highlight()
        {
            KillAnims();
            // The text goes to the selected alpha and the underline to full opacity. The underline
            // target is a fixed 1, not a value from the animation data.
            textAlphaTweener = DOTween.ToAlpha(() => _text.color, x => _text.color = x, selectedColour.a, _animData.AlphaFadeInTime);
            textAlphaTweener.SetUpdate(true);
            underlineAlphaTweener = DOTween.ToAlpha(() => _underlineImage.color, x => _underlineImage.color = x, 1f, _animData.AlphaFadeInTime);
            underlineAlphaTweener.SetUpdate(true);
            return underlineAlphaTweener;
        }

        private void HideHighlight()
        {
            KillAnims();
            // Reverses Highlight: the text returns to the deselected alpha and the underline to
            // transparent.
            textAlphaTweener = DOTween.ToAlpha(() => _text.color, x => _text.color = x, deselectedColour.a, _animData.AlphaFadeInTime);
            textAlphaTweener.SetUpdate(true);
            underlineAlphaTweener = DOTween.ToAlpha(() => _underlineImage.color, x => _underlineImage.color = x, 0f, _animData.AlphaFadeInTime);
            underlineAlphaTweener.SetUpdate(true);
        }

        public void Select(TweenCallback callback)
        {}

        public void Deselect(TweenCallback callback)
        {
        }

// Events and Triggers
        public void OnSelected()
        {
            // Selection is handed to the owning list icon; this component changes no colours on
            // select.
            interactionListIcon.Select();
        }

        public void OnExit()
        {
            // isInputEnabled is set true by Initialise and false by Reset, so hover events are
            // ignored until the entry is initialised.
            if (!isInputEnabled)
                return;

            if (isHighlightEnabled)
            {
                HideHighlight();
            }
        }

        public void OnEnter()
        {
            if (!isInputEnabled)
                return;

            if (isHighlightEnabled)
            {
                // Fades the highlight in and tells the owning icon which interaction type is under
                // the pointer.
                Highlight();
                InteractionListIcon iconText = interactionListIcon as InteractionListIcon;
                iconText.SetInteractionType(interactionType);
            }
        }

        public void Reset()
        {
            // Snaps both graphics to the hidden colours built in Initialise, with no fade, and
            // blocks hover events until Initialise runs again.
            isInputEnabled = false;
            _text.color = hiddenTextColour;
            _underlineImage.color = hiddenUnderlineColour;
        }

        private void KillAnims()
        {
            // Kill stops a tween where it is without completing it, so OnComplete callbacks such
            // as Show's do not fire. Nulling the fields makes a second call harmless.
            if (textAlphaTweener != null)
            {
                textAlphaTweener.Kill();
                textAlphaTweener = null;
            }

            if (underlineAlphaTweener != null)
            {
                underlineAlphaTweener.Kill();
                underlineAlphaTweener = null;
            }
        }
    }
}
