/*
 * Keeps four particle emitters, one per ePotencyEffects value by slot index, made from a
 * serialized template as children of this object, and passes settings on to them. Awake builds the
 * set. SetEmitterTemplate destroys the current instances and builds a new set from the new
 * template. The Emit setter and the balance and travel-limit setters loop over every slot.
 * MakeEmitters returns without building anything when no template is set.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class PotionsUIEmitter : MonoBehaviour
    {
        [SerializeField]
        private ParticleEmitter2DV2 emitterTemplate;

        /// <summary>
        /// The slot index is the integer value of ePotencyEffects, so there are four slots, and
        /// values of 4 or more have no emitter.
        /// </summary>
        private ParticleEmitter2DV2[] emitters = new ParticleEmitter2DV2[4];
        
        bool emitting = false;
        /// <summary>
        /// Write-only: setting it stores the flag, then copies it to EmitterOn on each of the four
        /// emitters.
        /// </summary>
        public bool Emit
        {
            set
            { emitting = value; ResetEmitters(); }
        }


        private void Awake()
        {
            // trigger emitters awake
            MakeEmitters();
        }

        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Clearing the array first makes MakeEmitters build a fresh set from the new template. The
        /// old instances are destroyed before the array is cleared.
        /// </summary>
        public void SetEmitterTemplate(ParticleEmitter2DV2 inTemplate)
        {
            emitterTemplate = inTemplate;
            // re-emit with new sprites
            foreach (var oldEmitter in emitters)
            {
                if (null != oldEmitter)
                {
                    Destroy(oldEmitter.gameObject);
                }
            }
            emitters = new ParticleEmitter2DV2[4];
            MakeEmitters();
        }

        /// <summary>
        /// Fills only null slots, so it does nothing once all four exist; SetEmitterTemplate
        /// depends on a freshly cleared array to rebuild. Each new emitter gets its slot index as
        /// its icon, intensity 1, burst size 1 and 0.5 between bursts, and is then activated.
        /// </summary>
        private void MakeEmitters()
        {
            if(null == emitterTemplate)
            {
                return;
            }

        
            for (int index = 0; index < emitters.Length; index++)
            {
                if (null == emitters[index])
                {
                    emitters[index] = Instantiate(emitterTemplate);
                    emitters[index].transform.SetParent(this.transform);
                    emitters[index].SetIcon(index); // set the right image 
                    emitters[index].Intensity = 1;
                    // Must run after the slot is assigned on the line above, because
                    // OverrideEmitter reads emitters[index]. Casting index back to the enum
                    // targets the same slot, e.g. index 2 sets slot 2 to burst size 1 and 0.5
                    // between bursts.
                    OverrideEmitter((ePotencyEffects)index, 1, 1, 0.5f);
                    emitters[index].Activate = true;
                    // set postion  
                    RectTransform rectTransform = emitters[index].GetComponent<RectTransform>();
                    if (rectTransform)
                    {
                        RectTransform parentRectTransform = this.GetComponent<RectTransform>();

                        // all the same normalised position for cleaner effect
                        rectTransform.anchoredPosition = Vector2.zero;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the effect to a slot index and returns unchanged when it is 4 or more. Only
        /// burst size and time between bursts are written to the emitter.
        /// </summary>
        public void OverrideEmitter(ePotencyEffects potencyEffect, int burstSize, int burstHeight, float timeBetweenBursts)
        {
            int index = (int)potencyEffect;
            if(index >= emitters.Length)
            {
                return;
            }
            ParticleEmitter2DV2 emitter = emitters[index];
            emitter.BurstSize = burstSize;
            emitter.TimeBetweenBursts = timeBetweenBursts;
        }

        /// <summary>
        /// Same slot lookup and range guard as OverrideEmitter, but it changes only the burst size.
        /// </summary>
        public void SetBurstSize(ePotencyEffects potencyEffect, int burstSize)
        {
            int index = (int)potencyEffect;
            if (index >= emitters.Length)
            {
                return;
            }
            ParticleEmitter2DV2 emitter = emitters[index];
            emitter.BurstSize = burstSize;
        }

        private void ResetEmitters()
        {
            for (int index = 0; index < emitters.Length; index++)
            {
                emitters[index].EmitterOn = emitting;
            }
        }

        public void SetBalance(float balance)
        {
            foreach (var emitter in emitters)
            {
                emitter.Balance = balance;
            }
        }
        public void SetSeverity(float severity)
        {

        }
        public void TriggerFlood()
        {

        }

        public void SetTravelLimit(float limit)
        {
            foreach (var emitter in emitters)
            {
                emitter.TravelLimit = limit;
            }
        }
    }
}
