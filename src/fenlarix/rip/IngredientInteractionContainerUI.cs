/*
 * Adds pointer behaviour and potency visuals to the ingredient container. Assigning an ingredient
 * stores it, sets the title and tooltip label, shows one text field per non-zero potency effect
 * and activates one particle emitter per positive effect. Fields and emitters are cloned from
 * templates on demand into pools that only grow, and they are hidden and reused on later
 * assignments. The emit state decides whether emitters run constantly, on request only, or only
 * while the pointer is over the element. The pointer handlers also fire the registered callbacks
 * and show or hide the tooltip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class IngredientInteractionContainerUI : IngredientContainerUI, IPointerEnterHandler, IPointerExitHandler
    {
        public Text title;
        public PotencyFieldUI templatePotencyField;
        public ParticleEmitter2D emitterTemplate;
        public RectTransform emitterLocationMarker;
        /// <summary>
        /// This is set only through SetTooltipUI. While it is null, the pointer handlers and
        /// SetTitle skip all tooltip work.
        /// </summary>
        PotionTooltipUI tooltip;


        /// <summary>
        /// Vertical anchored position given to every shown potency field. Subclasses set it, and it
        /// defaults to 0.
        /// </summary>
        protected float potencyFieldYPos;
        private bool isPointerInside;
        /// <summary>
        /// CreatePotencyDisplay, UpdateEmitters, ResetEmitters and the pointer handlers all read
        /// this field.
        /// </summary>
        protected Ingredient ingredient;

        /// <summary>
        /// Both pools are created lazily from the templates. Entry i serves potency index i, and
        /// entries beyond the current ingredient's potency count stay hidden or inactive.
        /// </summary>
        private List<PotencyFieldUI> availablePotencies;
        private List<ParticleEmitter2D> emitters;

        private event IngredientButtonCallback OnPointerFloatOver;
        private event IngredientButtonCallback OnPointerLeave;

        public float separationBuffer = 10.0f;

        /// <summary>
        /// Starts as On, so emitters for a newly assigned ingredient switch on at once until
        /// EmitOff or EmitOnEnter is called.
        /// </summary>
        private EmitState emitState = EmitState.On;


        public IngredientInteractionContainerUI()
        {
        }

        /// <summary>
        /// Each of the three mode setters stores its mode and immediately reapplies it to the
        /// current emitters through ResetEmitters.
        /// </summary>
        public void EmitOff()
        {
            emitState = EmitState.Off;
            ResetEmitters();
        }

        public void EmitOn()
        {
            emitState = EmitState.On;
            ResetEmitters();
        }

        public void EmitOnEnter()
        {
            emitState = EmitState.OnEnter;
            ResetEmitters();
        }

        
        /// <summary>
        /// Removing before adding keeps a callback from being registered twice when the same one is
        /// assigned again. The same holds for the leave callback below.
        /// </summary>
        public void AssignFloatOverCallback(IngredientButtonCallback callback)
        {
            OnPointerFloatOver -= callback;
            OnPointerFloatOver += callback;
        }

        public void AssignFloatOverLeaveCallback(IngredientButtonCallback callback)
        {
            OnPointerLeave -= callback;
            OnPointerLeave += callback;
        }


        /// <summary>
        /// In On mode this switches on every emitter for the current ingredient's potency slots; in
        /// Off or OnEnter mode it switches them off. With no ingredient nothing changes.
        /// </summary>
        private void ResetEmitters()
        {
            bool on = emitState == EmitState.On;

            if (ingredient != null)
            {
                
                for(int i = 0; i < ingredient.Potency.Count; i++)
                {
                    emitters[i].EmitterOn = on;
                }
            }
        }

        /// <summary>
        /// Marks the pointer as inside, runs the float-over callbacks and shows the tooltip with
        /// the current title text. In OnEnter mode it also starts the ingredient's emitters.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;

            if (OnPointerFloatOver != null)
            {
                OnPointerFloatOver();
            }

            if (tooltip)
            {
                tooltip.AssignTooltip(gameObject, true, title.text);
            }

            // If it's not set to emit all the time, turn on emitters.
            if (ingredient != null && emitState == EmitState.OnEnter)
            {
                for(int i = 0; i < ingredient.Potency.Count; i++)
                {
                    emitters[i].EmitterOn = true;
                }
            }
        }


        /// <summary>
        /// Hides the tooltip and runs the leave callbacks. In OnEnter mode it also stops the
        /// emitters that OnPointerEnter started.
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (tooltip)
            {
                tooltip.AssignTooltip(gameObject, false, string.Empty);
            }

            if(OnPointerLeave != null)
            {
                OnPointerLeave();
            }

            // turn off emitter.
            if (ingredient != null && emitState == EmitState.OnEnter)
            {
                for (int i = 0; i < ingredient.Potency.Count; i++)
                {
                    emitters[i].EmitterOn = false;
                }
            }
        }

        public void SetTooltipUI(PotionTooltipUI inToolTipUI)
        {
            tooltip = inToolTipUI;
        }

        /// <summary>
        /// Writes the same text to the title and to the first Text found under the tooltip, keeping
        /// the two in step.
        /// </summary>
        public void SetTitle(string inTitle)
        {
            if(title)
            {
                title.text = inTitle;
            }

            if (tooltip)
            {
                Text label = tooltip.GetComponentInChildren<Text>();
                if (label)
                {
                    label.text = inTitle;
                }
            }
        }

        /// <summary>
        /// The field is assigned first because CreatePotencyDisplay and UpdateEmitters read it. A
        /// null ingredient is titled "empty", and all pooled fields are hidden and all emitters
        /// deactivated.
        /// </summary>
        public virtual void SetIngredient(Ingredient inIngredient)
        {
            ingredient = inIngredient;

            string title = "empty";
            if (ingredient != null)
            {
                title = ingredient.Name;
            }

            SetTitle(title);

            CreatePotencyDisplay();
            UpdateEmitters();
        }

        public Ingredient Ingredient
        { get { return ingredient; } }

        /// <summary>
        /// Null when no ingredient is set or the ingredient is not a ComplexIngredient.
        /// </summary>
        public ComplexIngredient ComplexIngredient
        { get { return ingredient as ComplexIngredient; } }

        /// <summary>
        /// Places this element within a row of equal-width elements, spaced by width plus
        /// separationBuffer. For example, width 100 and buffer 10 give a step of 110.
        /// </summary>
        public void CalculatePosition(int numButtonsInRow, int buttonIndex, Vector2 pos, Alignment align = Alignment.Centre)
        {
            RectTransform rect = GetComponent<RectTransform>();

            if (rect)
            {
                Vector2 size = rect.rect.size;
                float step = size.x + separationBuffer;
                float offsetStep = step * 0.5f;
                
                switch(align)
                {
                    // Left lays elements out rightwards from pos, and Right lays them out
                    // leftwards. Only Centre uses the row count.
                    case Alignment.Left:
                    {
                        pos.x += step * buttonIndex;
                        break;
                    }

                    case Alignment.Right:
                    {
                        pos.x -= step * buttonIndex;
                        break;
                    }

                    case Alignment.Centre:
                    default:
                    {
                        // Centres the row on pos.x. With 3 buttons and a step of 110, indices 0, 1
                        // and 2 land at -110, 0 and +110.
                        pos.x += offsetStep * 2.0f * buttonIndex - (offsetStep * (numButtonsInRow - 1));
                        break;
                    }
                }

                rect.anchoredPosition = pos;
            }
        }

        public void SetPosition(Vector2 pos)
        {
            RectTransform rect = GetComponent<RectTransform>();

            if (rect)
            {
                rect.anchoredPosition = pos;
            }
        }

        /// <summary>
        /// Grows the pool to at least the potency count and hides every field. It then shows only
        /// the fields with a non-zero effect, centred on x = 0 in potency order.
        /// </summary>
        protected void CreatePotencyDisplay()
        {
            if (templatePotencyField == null) { return; }

            // Generate copies of the fixed template version.
            if (availablePotencies == null)
            {
                availablePotencies = new List<PotencyFieldUI>();
            }

            // maxNum covers both the existing pool and the new potency count, so fields left over
            // from a longer earlier ingredient are hidden too.
            int maxNum = availablePotencies.Count;
            if (ingredient != null && ingredient.Potency.Count > maxNum)
            {
                maxNum = ingredient.Potency.Count;
            }

            for (int i = 0; i < maxNum; i++)
            {
                PotencyFieldUI field = null;

                if (i >= availablePotencies.Count)
                {
                    field = Instantiate(templatePotencyField);
                    field.transform.SetParent(this.transform);
                    availablePotencies.Add(field);
                }
                else
                {
                    field = availablePotencies[i];
                }

                field.gameObject.SetActive(false);
            }

            if (ingredient == null) { return; }

            // The shown fields are counted first because the centring formula needs the total
            // before the first field is placed.
            int numFieldsToShow = 0;

            for (int i = 0; i < ingredient.Potency.Count; i++)
            {
                if (ingredient.Potency.Effects[i] != 0)
                {
                    ++numFieldsToShow;
                }
            }

            int fieldsShown = 0;

            for (int i = 0; i < ingredient.Potency.Count; i++)
            {
                PotencyFieldUI field = availablePotencies[i];

                // The icon is set by potency index, even for fields that stay hidden.
                field.UseIcon(i);

                if (ingredient.Potency.Count > i && ingredient.Potency.Effects[i] != 0)
                {
                    // Positive values get an explicit plus sign, while negative ones already carry
                    // a minus. For example, 3 becomes "+3" and -2 stays "-2".
                    string potencyText = string.Empty;
                    if (ingredient.Potency.Effects[i] > 0)
                    {
                        potencyText = "+";
                    }
                    potencyText += ingredient.Potency.Effects[i].ToString();
                    field.SetText(potencyText); // using Effect array.

                    RectTransform rect = field.GetComponent<RectTransform>();
                    if (rect)
                    {
                        float offsetStep = 13.0f; // 13 pixels across is about half a letter.
                        // Fields sit 26 apart and are centred. With 3 shown fields they land at x
                        // = -26, 0 and +26.
                        float xOffset = offsetStep * 2.0f * fieldsShown - (offsetStep * (numFieldsToShow - 1));
                        rect.anchoredPosition = new Vector2(xOffset, potencyFieldYPos);
                    }

                    field.gameObject.SetActive(true);
                    ++fieldsShown;
                }
            }
        }

        /// <summary>
        /// Works like CreatePotencyDisplay but for particle emitters. The pool grows to the potency
        /// count and every emitter is deactivated. Then each positive effect gets its icon,
        /// intensity and burst settings and is reactivated.
        /// </summary>
        public void UpdateEmitters()
        {
            if (emitterTemplate == null) { return; }

            if (emitters == null)
            {
                emitters = new List<ParticleEmitter2D>();
            }

            int maxNum = emitters.Count;
            if (ingredient != null && ingredient.Potency.Count > maxNum)
            {
                maxNum = ingredient.Potency.Count;
            }

            for (int i = 0; i < maxNum; i++)
            {
                ParticleEmitter2D emitter = null;

                if (i >= emitters.Count)
                {
                    emitter = Instantiate(emitterTemplate);
                    emitter.transform.SetParent(this.transform);
                    // Local position is zeroed first, then the anchored position of the location
                    // marker is copied. Without a marker, this element's own anchored position is
                    // copied instead.
                    emitter.transform.localPosition = Vector3.zero;

                    // place in the correct location RELATIVE to parent.
                    RectTransform emitterRect = emitter.GetComponent<RectTransform>();

                    RectTransform locRect = emitterLocationMarker;
                    if (locRect == null)
                    {
                        locRect = GetComponent<RectTransform>();
                    }

                    if (emitterRect)
                    {
                        emitterRect.anchoredPosition = locRect.anchoredPosition;
                    }

                    emitters.Add(emitter);
                }
                else
                {
                    emitter = emitters[i];
                }

                emitter.Activate = false;
            }

            if (ingredient != null)
            {
                int multiplier = ingredient.Potency.Multiplier;
                // Now create the emitters.
                for (int i = 0; i < ingredient.Potency.Count; i++)
                {
                    ParticleEmitter2D emitter = emitters[i];

                    if (ingredient.Potency.Effects[i] > 0)
                    {
                        emitter.SetIcon(i);
                        // Intensity and burst size both scale the effect by the potency
                        // multiplier: effect 2 with multiplier 3 gives 6 for each. Burst height is
                        // the potency index.
                        emitter.Intensity = ingredient.Potency.Effects[i] * multiplier;
                        OverrideEmitter((ePotencyEffects)i, ingredient.Potency.Effects[i] * multiplier, i, 0.5f);
                        emitter.Activate = true;
                    }
                }
            }

            // Only On mode switches emission on here. In OnEnter mode the pointer handlers do it.
            if (emitState == EmitState.On && ingredient != null)
            {
                for (int i = 0; i < ingredient.Potency.Count; i++)
                {
                    emitters[i].EmitterOn = true;
                }
            }
        }

        /// <summary>
        /// The emitter pool is indexed by the effect's numeric value, so UpdateEmitters must
        /// already have created at least that many emitters.
        /// </summary>
        public void OverrideEmitter(ePotencyEffects effect, int burstSize, int burstHeight, float timeBetweenBursts)
        {
            ParticleEmitter2D target = emitters[(int)effect];
            target.BurstSize = burstSize;
            target.BurstHeight = burstHeight;
            target.TimeBetweenBursts = timeBetweenBursts;
        }

        /// <summary>
        /// Sets the first Text under the first child Button. Nothing happens when either one is
        /// missing.
        /// </summary>
        public void LabelButton(string label)
        {

            Button button = gameObject.GetComponentInChildren<Button>();

            if (button)
            {
                // Looks for Text on the Button object or its children.
                Text text = button.GetComponentInChildren<Text>();

                if (text)
                {
                    text.text = label;
                }
            }
        }
    }
}
