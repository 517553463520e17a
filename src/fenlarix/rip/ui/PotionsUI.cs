/*
 * Drives the potion-brewing HUD panel: four ingredient slots, five action buttons, the cauldron
 * liquid material and the particle emitters. Initialise must run before the other setters, because
 * it builds the index arrays from the serialized fields, gives each action slot its starting id
 * and hooks pointer callbacks onto the ingredient slots. Presses and hovers are passed to
 * PotionEventManager listeners, and hovers also switch the emitters stored by button id. The
 * colour, fill and wave setters write shader properties on the first material of _renderer, and
 * the fill level also caps how far the bubble emitter travels.
 */
using fenlarix.rip;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{


public class PotionsUI : MonoBehaviour
{

        [SerializeField]
        private Sprite _mindEffectIcon;

        [SerializeField]
        private Sprite _bodyEffectIcon;

        [SerializeField]
        private Sprite _soulEffectIcon;

        [SerializeField]
        private Sprite _powerEffectIcon;

        [SerializeField]
        private Sprite _resetIcon;

        [SerializeField]
        private Sprite _mixIcon;

        [SerializeField]
        private Sprite _throwIcon;

        [SerializeField]
        private Sprite _tickIcon;

        [SerializeField]
        private Image _ingredientOneIconImage;

        [SerializeField]
        private Image _ingredientTwoIconImage;

        [SerializeField]
        private Image _ingredientThreeIconImage;

        [SerializeField]
        private Image _ingredientFourIconImage;

        [SerializeField]
        private Image _ingredientOneEffectIconImage;

        [SerializeField]
        private Image _ingredientTwoEffectIconImage;

        [SerializeField]
        private Image _ingredientThreeEffectIconImage;

        [SerializeField]
        private Image _ingredientFourEffectIconImage;

        [SerializeField]
        private Text _ingredientOneNameText;

        [SerializeField]
        private Text _ingredientTwoNameText;

        [SerializeField]
        private Text _ingredientThreeNameText;

        [SerializeField]
        private Text _ingredientFourNameText;

        [SerializeField]
        private Image _actionOneButton;

        [SerializeField]
        private Image _actionTwoButton;

        [SerializeField]
        private Image _actionThreeButton;

        [SerializeField]
        private Image _actionFourButton;

        [SerializeField]
        private Image _actionFiveButton;

        [SerializeField]
        private Image _actionOneImage;

        [SerializeField]
        private Image _actionTwoImage;

        [SerializeField]
        private Image _actionThreeImage;

        [SerializeField]
        private Image _actionFourImage;

        [SerializeField]
        private Image _actionFiveImage;

        [SerializeField]
        private Text _actionOneText;

        [SerializeField]
        private Text _actionTwoText;

        [SerializeField]
        private Text _actionThreeText;

        [SerializeField]
        private Text _actionFourText;

        [SerializeField]
        private Text _actionFiveText;

        [SerializeField]
        private Image _couldronLiquidImage;

        [SerializeField]
        private CanvasRenderer _renderer;

        /// <summary>
        /// Converts the 0–1 fill fraction into the shader's range in SetPotionFillLevel.
        /// </summary>
        [SerializeField]
        [Tooltip("This must match the max fill level of the shader (currently 2)")]
        private float _maxLevel = 2.0f;

        [SerializeField]
        private PotionsUIEmitter bubbleEmitter = null;

        [SerializeField]
        private Image cauldronImage = null;

        [SerializeField]
        private Image brokenCauldronImage = null;

        /// <summary>
        /// Scales potency into a particle burst size: a potency of 3 gives a burst of 15.
        /// </summary>
        static int particleBurstMultiplier = 5;


        /// <summary>
        /// UpdateEmitter and TurnEmitterOn look emitters up here by button id; an id with no entry
        /// is quietly skipped.
        /// </summary>
        Dictionary<PotionButtonId, PotionsUIEmitter> emitters = new Dictionary<PotionButtonId, PotionsUIEmitter>();

        private Image[] _ingredientImages;
        private Image[] _effectImages;
        private Text[] _ingredientNameText;
        private Image[] _actionButtons;
        private Image[] _actionButtonImages;
        private Text[] _actionButtonText;
        /// <summary>
        /// The id each action slot currently stands for; the OnAction…Pressed handlers read it by
        /// slot index.
        /// </summary>
        private PotionButtonId[] _actionButtonIds;

        /// <summary>
        /// Makes repeated Initialise calls return early, so arrays and callbacks are built only
        /// once.
        /// </summary>
        private bool _isInitialised = false;

    public void SetIngredientData(int nIndex, UIPotionIngredientData uiPotionIngredientData)
    {
        // nIndex must be 0–3, and the arrays exist only after Initialise; a larger index throws
        // IndexOutOfRangeException.
        SetupIngredientButton(_ingredientImages[nIndex], _effectImages[nIndex], _ingredientNameText[nIndex], uiPotionIngredientData);
        // The slot index maps to the button id with the same enum value, so the emitter stored
        // under that id gets this ingredient's potency.
        UpdateEmitter(IndexToButtonID(nIndex), uiPotionIngredientData);
    }

    void SetupIngredientButton(Image ingredientImage, Image effectImage, Text nameText, UIPotionIngredientData uiPotionIngredientData)
    {
        // Null data leaves the slot empty: the ?. operator gives a null sprite and null text.
        ingredientImage.sprite = uiPotionIngredientData?.Icon;
        nameText.text= uiPotionIngredientData?.Name;
    }

    public void SetActionButton(int nIndex, PotionButtonId buttonId)
    {
        // Example: index 5 logs "max is 4", since there are five slots.
        if(nIndex >= _actionButtons.Length)
        {
            Debug.LogError("Invalid action button index " + nIndex + "! - max is " + (_actionButtons.Length - 1));
        }

        Image buttonImage = _actionButtons[nIndex];

        // The id is stored before the sprite switch, so Prev and Next are still recorded for their
        // slot even though their sprite stays as it is.
        _actionButtonIds[nIndex] = buttonId;
        switch (buttonId)
        {
            case PotionButtonId.Reset:
            {
                buttonImage.sprite = _resetIcon;
                break;
            }
            case PotionButtonId.Mix:
            {
                buttonImage.sprite = _mixIcon;
                break;
            }
            case PotionButtonId.Throw:
            {
                buttonImage.sprite = _throwIcon;
                break;
            }
            // Prev and Next keep whatever sprite the Image already has.
            case PotionButtonId.Prev:
            {
                break;
            }
            case PotionButtonId.Next:
            {
                break;
            }
            default:
            {
                    // Any other id, Invalid included, only logs; the id stored above is kept.
                    Debug.LogError("Unexpected action button ID " + buttonId + "found!");
                break;
            }
        }
    }

        void Awake()
    {

    }

        public void Initialise()
        {
            if(_isInitialised)
            {
                return;
            }

            // Fixed slot order 0–4; the five press handlers read these same indices.
            _actionButtons = new Image[5];
            _actionButtons[0] = _actionOneButton;
            _actionButtons[1] = _actionTwoButton;
            _actionButtons[2] = _actionThreeButton;
            _actionButtons[3] = _actionFourButton;
            _actionButtons[4] = _actionFiveButton;

            _actionButtonImages = new Image[5];
            _actionButtonImages[0] = _actionOneImage;
            _actionButtonImages[1] = _actionTwoImage;
            _actionButtonImages[2] = _actionThreeImage;
            _actionButtonImages[3] = _actionFourImage;
            _actionButtonImages[4] = _actionFiveImage;

            _actionButtonText = new Text[5];
            _actionButtonText[0] = _actionOneText;
            _actionButtonText[1] = _actionTwoText;
            _actionButtonText[2] = _actionThreeText;
            _actionButtonText[3] = _actionFourText;
            _actionButtonText[4] = _actionFiveText;

            _actionButtonIds = new PotionButtonId[5];

            // Default layout: slot 0 Reset, 1 Mix, 2 Throw, 3 Prev, 4 Next.
            SetActionButton(0, PotionButtonId.Reset);
            SetActionButton(1, PotionButtonId.Mix);
            SetActionButton(2, PotionButtonId.Throw);
            SetActionButton(3, PotionButtonId.Prev);
            SetActionButton(4, PotionButtonId.Next);

            _ingredientImages = new Image[4];
            _ingredientImages[0] = _ingredientOneIconImage;
            _ingredientImages[1] = _ingredientTwoIconImage;
            _ingredientImages[2] = _ingredientThreeIconImage;
            _ingredientImages[3] = _ingredientFourIconImage;

            _effectImages = new Image[4];
            _effectImages[0] = _ingredientOneEffectIconImage;
            _effectImages[1] = _ingredientTwoEffectIconImage;
            _effectImages[2] = _ingredientThreeEffectIconImage;
            _effectImages[3] = _ingredientFourEffectIconImage;

            _ingredientNameText = new Text[4];
            _ingredientNameText[0] = _ingredientOneNameText;
            _ingredientNameText[1] = _ingredientTwoNameText;
            _ingredientNameText[2] = _ingredientThreeNameText;
            _ingredientNameText[3] = _ingredientFourNameText;

            // This must come after _ingredientImages is filled, because it loops over that array.
            RegisterButtonCallbacks();
            StoreEmitters();

            _isInitialised = true;
        }

        void RegisterButtonCallbacks()
        {
            var numButtons = _ingredientImages.Length;

            for (var i = 0; i < numButtons; i++)
            {
                

                // Only slots whose icon GameObject has a PotionsUIButton get hover callbacks.
                PotionsUIButton button = _ingredientImages[i].transform.GetComponent<PotionsUIButton>();

                if (button)
                {
                    // The slot index is cast straight to PotionButtonId, matching the mapping
                    // IndexToButtonID uses for the emitters.
                    var id = (PotionButtonId)i;
                    button.ID = id;
                    button.RegisterPointerEnterCallback(OnButtonMouseOver);
                    button.RegisterPointerExitCallback(OnButtonMouseOut);
                }
            }
        }

        void StoreEmitters()
        {
        }

        PotionButtonId IndexToButtonID (int index)
        {
            // Any index that is not a defined enum value maps to Invalid.
            var id = PotionButtonId.Invalid;
            
            if (Enum.IsDefined(typeof(PotionButtonId), index))
            {
                id = (PotionButtonId)index;
            }

            return id;
        }

        private void UpdateEmitter(PotionButtonId index, UIPotionIngredientData data)
        {
            PotionsUIEmitter emitter = null;

            // Both conditions must hold: null data, or an id with no stored emitter, changes
            // nothing.
            if (data != null && emitters.TryGetValue(index, out emitter))
            {
                // Array position i is treated as the effect type. Example: PotencyEffect {2,0,1}
                // sets bursts of 10, 0 and 5.
                for (int i = 0; i < data.PotencyEffect.Length; i++)
                {
                    emitter.SetBurstSize((ePotencyEffects)i, data.PotencyEffect[i] * particleBurstMultiplier);
                }
            }
        }

        public void UpdateBubbleEmitter(float balance, float severity)
        {
            // With no bubble emitter assigned, the whole call does nothing.
            if (null == bubbleEmitter)
            {
                return;
            }

            bubbleEmitter.SetBalance(balance);

            if (null == bubbleEmitter)
            {
                return;
            }

            bubbleEmitter.SetSeverity(severity);
        }

        public void TriggerBubbleFlood()
        {
            if (null == bubbleEmitter)
            {
                return;
            }

            bubbleEmitter.TriggerFlood();
        }

        // Use this for initialization
        void Start()
    {
    }

    public void OnActionOneButtonPressed()
    {
            // Sends the id stored for this slot, so after SetActionButton(2, PotionButtonId.Mix)
            // the third button fires Mix.
            PotionEventManager.FireButtonPressEvent(_actionButtonIds[0]);
    }

    public void OnActionTwoButtonPressed()
    {
            PotionEventManager.FireButtonPressEvent(_actionButtonIds[1]);
    }

    public void OnActionThreeButtonPressed()
    {
            PotionEventManager.FireButtonPressEvent(_actionButtonIds[2]);
    }

    public void OnActionFourButtonPressed()
    {
            PotionEventManager.FireButtonPressEvent(_actionButtonIds[3]);
    }

    public void OnActionFiveButtonPressed()
    {
            PotionEventManager.FireButtonPressEvent(_actionButtonIds[4]);
    }

        public void OnButtonMouseOver(PotionButtonId buttonId)
        {
            PotionEventManager.FireOnButtonMouseOver(buttonId);
            // Hovering also starts the emitter for that id; leaving stops it.
            TurnEmitterOn(buttonId, true);
        }

        public void OnButtonMouseOut(PotionButtonId buttonId)
        {
            PotionEventManager.FireOnButtonMouseOut(buttonId);
            TurnEmitterOn(buttonId, false);
        }

        void TurnEmitterOn(PotionButtonId buttonId, bool emit)
        {
            PotionsUIEmitter emitter = null;

            if (emitters.TryGetValue(buttonId, out emitter))
            {
                emitter.Emit = emit;
            }
        }

        public void SetThrowIcon(int nIndex)
        {
            // This writes _actionButtonImages, a separate Image from the _actionButtons one that
            // SetActionButton changes, and it does not change the slot's stored id.
            var buttonImage = _actionButtonImages[nIndex];

            buttonImage.sprite = _throwIcon;
            _actionButtonText[nIndex].text = "Throw";
        }

        public void SetDoneIcon(int nIndex)
        {
            var buttonImage = _actionButtonImages[nIndex];

            buttonImage.sprite = _tickIcon;
            _actionButtonText[nIndex].text = "Done";
        }

        public void ShowActionButtonIcon(int nIndex, bool bShow = true)
        {
            // Only the upper bound is checked; a negative index still throws.
            if(nIndex >= _actionButtons.Length)
            {
                Debug.LogError("Invalid index " + nIndex + " - There are only " + _actionButtons.Length + " buttons!");
                return;
            }
            _actionButtons[nIndex].gameObject.SetActive(bShow);
        }

        public void HideActionButtonIcon(int nIndex)
        {
            ShowActionButtonIcon(nIndex, false);
        }

        public void SetPotionColour(Color newColor)
        {
            // Alpha is forced to 1, so the liquid is always opaque whatever alpha the caller
            // passes.
            Color toSet = new Color(newColor.r, newColor.g, newColor.b, 1.0f);
            if(null == _renderer)
            {
                return;
            }

            Material couldronMaterial = _renderer.GetMaterial(0);

            if (null == couldronMaterial)
            {
                return;
            }

            // The property name must match the one declared in the cauldron shader.
            couldronMaterial.SetColor("_Maskcolor", toSet);
        }

        public void SetPotionFillLevel(float fLevel)
        {
            // Example: fLevel 0.5 with _maxLevel 2 gives a shader fullness of 1.0.
            float shaderLevel = fLevel * _maxLevel;
            if (null != _renderer)
            {
                Material couldronMaterial = _renderer.GetMaterial(0);

                if (null != couldronMaterial)
                {
                    couldronMaterial.SetFloat("_Fullness", shaderLevel);
                }
            }

            if ( null != bubbleEmitter)
            {
                // Bubbles are limited to three quarters of the fill fraction: 0.5 gives 0.375.
                // This runs even when no renderer is set.
                bubbleEmitter.SetTravelLimit(fLevel * 0.75f);
            }
        }

        public void SetPotionSurfaceValues(float numWaves, float waveSize, float waveSpeed)
        {
            if (null != _renderer)
            {
                Material couldronMaterial = _renderer.GetMaterial(0);

                if (null != couldronMaterial)
                {
                    // Each property write checks the renderer and material on its own; if either
                    // is missing, all three writes are skipped.
                    couldronMaterial.SetFloat("_NumberofWaves", numWaves);
                }
            }

            if (null != _renderer)
            {
                Material couldronMaterial = _renderer.GetMaterial(0);

                if (null != couldronMaterial)
                {
                    couldronMaterial.SetFloat("_Wavessize", waveSize);
                }
            }

            if (null != _renderer)
            {
                Material couldronMaterial = _renderer.GetMaterial(0);

                if (null != couldronMaterial)
                {
                    couldronMaterial.SetFloat("_Wavesspeed", waveSpeed);
                }
            }

        }

        public void BreakCauldron(bool broken)
        {
            // Both images must be assigned; exactly one of the two is active afterwards.
            brokenCauldronImage.gameObject.SetActive(broken);
            cauldronImage.gameObject.SetActive(!broken);
        }
    }
}
