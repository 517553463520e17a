/*
 * Keeps a pool of UI particles under this transform and fires them in bursts whose size, spacing,
 * direction, speed, scale, start-position noise and sideways drift come from inspector fields.
 * Start fills the pool to maxNumParticles from emissionTemplate. Each Update lets EmitParticle
 * move one particle from the front of availableParticles into activeParticles when the timers
 * allow, then returns particles that are no longer alive to the available list. Emission needs
 * Activate and EmitterOn both true; Balance and TravelLimit feed each new particle's data, and
 * TravelLimit also updates particles already in flight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public class ParticleEmitter2DV2 : MonoBehaviour
    {
        /// <summary>
        /// Read only in Start to size the pool; changing it afterwards does not add or remove
        /// particles.
        /// </summary>
        [SerializeField]
        int maxNumParticles = 9;

        [SerializeField]
        int numParticlesPerBurst = 3;

        [SerializeField]
        float timeBetweenBursts = 0.5f;

        [SerializeField]
        float timeBetweenParticles = 0.1f;

        [SerializeField]
        [Tooltip("Defines Start Direction. 0 is up, 90 is right, 180 is down, 270 is left.")]
        float emitterDirection;

        [SerializeField]
        float particleSpeed = 1.0f;

        [SerializeField]
        float maxTravelDistance = 512;

        [SerializeField]
        float decayTime = 0.4f;

        [SerializeField]
        float startAlpha = 0.9f;

        [SerializeField]
        Vector2 startScale = Vector2.one;

        [SerializeField]
        Vector2 endScale = Vector2.one;

        [SerializeField]
        Vector2 startScaleNoise = Vector2.zero;

        [SerializeField]
        Vector2 endScaleNoise = Vector2.zero;

        [SerializeField]
        Vector2 startPositionNoise = Vector2.zero;

        [SerializeField]
        float maxLateralTravelDistance = 256;

        [SerializeField]
        float lateralTravelWaveLength = 0.5f;

        [SerializeField]
        RenderTexture textureToDrawTo;

        public List<Texture> particleIcons = new List<Texture>();

        /// <summary>
        /// A particle leaves the front of availableParticles when emitted and comes back once it is
        /// no longer alive.
        /// </summary>
        List<Particle2D_V2> availableParticles = new List<Particle2D_V2>();
        List<Particle2D_V2> activeParticles = new List<Particle2D_V2>();

        public Particle2D_V2 emissionTemplate;
        Canvas canvas;
        RectTransform rect;

        float timeToNextParticle = 0;
        int particlesToEmit = 0;
        float timeToNextBurst = 0;

        float lateralShiftMulitplier = 0;

        float intensity = 0.2f;
        float maxMinusIntensity = 0.8f;
      

        Texture currentIcon = null;

        bool emitterActive = false;

        public bool Activate
        {
            set
            {
                if (emitterActive != value)
                {
                    emitterActive = value;
                }
            }
        }

        bool emitterOn = true;
        public bool EmitterOn
        {
            set
            {
                // While the emitter is inactive this setter does nothing; zeroing the timer makes
                // the next particle fire one frame after the burst gate opens.
                if (emitterActive && (emitterOn != value))
                {
                    emitterOn = value;
                    timeToNextParticle = 0;
                }
            }
        }

        float balance = 0;

        void Start()
        {
            rect = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();

            for (int i = 0; i < maxNumParticles; ++i)
            {
                MakeParticle();
            }
        }

        public float Intensity
        {
            set
            {
                intensity = value;
                // Clamps to 0.1..1 and keeps maxMinusIntensity at 1 - intensity.
                intensity = (intensity > 1) ? 1 : intensity;
                intensity = (intensity < 0.1f) ? 0.1f : intensity;
                maxMinusIntensity = 1 - intensity;
            }
        }

        public int BurstSize
        {
            set
            {
                // Used as the refill count only when the current burst ends; zero or less stops
                // emission at once.
                numParticlesPerBurst = value;
            }
        }

        public float TimeBetweenBursts
        {
            set
            {
                timeBetweenBursts = value;
            }
        }

        public float Balance
        {
            set
            {
                // Multiplies maxLateralTravelDistance for each new particle: 0.5 with the default
                // 256 gives 128 units of drift, and a negative value reverses it.
                balance = value;
            }
        }

        float travelLimit = 1;
        public float TravelLimit
        {
            set
            {
                travelLimit = value;
                // Particles already in flight get the new limit at once, and particles still in
                // the pool get it through their data when next emitted.
                UpdateParticleLimits();
            }
        }

        

        void MakeParticle()
        {
            Particle2D_V2 p = Instantiate(emissionTemplate);
            p.transform.SetParent(transform);
            availableParticles.Add(p);
        }

        public void SetIcon(int effectIndex)
        {
            currentIcon = null;
            if (effectIndex < particleIcons.Count)
            {
                currentIcon = particleIcons[effectIndex];
            }
        }

        // Update is called once per frame
        void Update()
        {
            EmitParticle();

            // Dead particles are gathered first because removing them from activeParticles inside
            // its own foreach would throw.
            List<Particle2D_V2> particlesToRecycle = new List<Particle2D_V2>();

            foreach (Particle2D_V2 p in activeParticles)
            {
                if (!p.IsAlive)
                {
                    particlesToRecycle.Add(p);
                }
            }

            foreach (Particle2D_V2 p in particlesToRecycle)
            {
                activeParticles.Remove(p);
            }
            availableParticles.AddRange(particlesToRecycle);
        }

        void EmitParticle()
        {
            if (numParticlesPerBurst <= 0) { return; }

            if (emitterActive && emitterOn)
            {
                // particlesToEmit starts at 0, so the first burst is a single particle: the
                // decrement takes it to -1 and refills it to numParticlesPerBurst.
                if (timeToNextBurst < 0)
                {
                    timeToNextParticle -= Time.deltaTime;
                    if (timeToNextParticle < 0)
                    {
                        if (availableParticles.Count > 0)
                        {
                            activeParticles.Add(availableParticles[0]);
                            Emit(availableParticles[0]);
                            availableParticles.RemoveAt(0);
                        }

                        // The spacing is randomized between one and two times
                        // timeBetweenParticles, 0.1..0.2 s by default.
                        timeToNextParticle = timeBetweenParticles + UnityEngine.Random.Range(0, timeBetweenParticles);
                        particlesToEmit--;

                        if (particlesToEmit <= 0)
                        {
                            // The gap between bursts also varies from one to two times its
                            // setting, 0.5..1.0 s by default.
                            timeToNextBurst = timeBetweenBursts + UnityEngine.Random.Range(0, timeBetweenBursts);
                            particlesToEmit = numParticlesPerBurst;
                        }
                    }
                }
                else
                {
                    timeToNextBurst -= Time.deltaTime;
                }
            }
        }

        void Emit(Particle2D_V2 particle)
        {
            Particle2DData_V2 data = new Particle2DData_V2();
            data.startScale = MakeNoisyVector(startScale, startScaleNoise);
            data.targetscale = MakeNoisyVector(endScale, endScaleNoise);
            
            // Speed varies from particleSpeed to twice that value.
            float fMagnitude = particleSpeed + UnityEngine.Random.Range(0, particleSpeed);
            // Velocity starts pointing up and is rotated clockwise by emitterDirection.
            data.velocity = Rotate(new Vector2(0, fMagnitude), -emitterDirection);

            data.maxTravel = maxTravelDistance;
            data.progressLimit = travelLimit;
            data.decayTime = decayTime;
            data.startAlpha = startAlpha;

            data.lateralTravel = maxLateralTravelDistance * balance;
            data.lateralTravelWaveLength = lateralTravelWaveLength;

            // The jittered start position is passed both as the particle's position and inside its
            // data.
            data.startPos = MakeNoisyVector(rect.anchoredPosition, startPositionNoise);

            particle.Activate(data.startPos, currentIcon, data);
        }

        /// <summary>
        /// Each component is moved by a uniform random amount within plus or minus its noise;
        /// source (10, 0) with noise (4, 0) gives x in 6..14 and y 0. Vector2 is a struct, so
        /// overwriting noise leaves the caller's field unchanged.
        /// </summary>
        Vector2 MakeNoisyVector(Vector2 source, Vector2 noise)
        {
            noise.x = UnityEngine.Random.Range(-noise.x, noise.x);
            noise.y = UnityEngine.Random.Range(-noise.y, noise.y);
            Vector2 result = new Vector2(source.x + noise.x, source.y + noise.y);
            return result;
        }

        /// <summary>
        /// Rotates counterclockwise by degrees; (0, 1) rotated by -90 gives (1, 0), which matches
        /// the tooltip's 90 for right.
        /// </summary>
        public static Vector2 Rotate(Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        void UpdateParticleLimits()
        {
            // Only active particles are updated here; pooled ones read travelLimit in Emit.
            foreach (Particle2D_V2 p in activeParticles)
            {
                p.UpdateProgressLimit(travelLimit);
            }
        }
    }
}
