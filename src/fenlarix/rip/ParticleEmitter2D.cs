/*
 * Keeps a pool of UI particle objects under this transform and, while switched on, launches them
 * in timed bursts that rise roughly upward with random scale, speed and spin. Start fills the pool
 * from emissionTemplate, so the template must be assigned before Start runs. Each Update first
 * lets EmitParticleVersion2 move a particle from the front of availableParticles into
 * activeParticles, then returns every particle whose IsAlive is false to the available list.
 * Emission needs both Activate and EmitterOn to be true, and the setters tune the values fed into
 * Emit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public class ParticleEmitter2D : MonoBehaviour
    {
        /// <summary>
        /// SetIcon picks from this list, and the chosen texture goes to every particle emitted
        /// after that.
        /// </summary>
        public List<Texture> particleIcons = new List<Texture>();

        /// <summary>
        /// Fixed pool size, so at most this many particles are out at once; when all are active, a
        /// scheduled shot emits nothing but still counts.
        /// </summary>
        const int numParticles = 9;
        /// <summary>
        /// A pooled particle moves between these two lists: it leaves the front of
        /// availableParticles when emitted and comes back once it reports it is no longer alive.
        /// </summary>
        List<Particle2D> availableParticles = new List<Particle2D>();
        List<Particle2D> activeParticles = new List<Particle2D>();

        public Particle2D emissionTemplate;
        Canvas canvas;
        RectTransform rect;

        float timeToNextParticle = 0;
        /// <summary>
        /// Starts at 0, so the first burst emits one particle: the decrement takes it to -1, which
        /// at once schedules the next burst and refills it to particleBurstSize.
        /// </summary>
        int particlesToEmit = 0;
        int particleBurstSize = 3;
        float timeBetweenBursts = 0.5f;
        /// <summary>
        /// The burst gate tests for a value below zero, so starting at 0 costs one frame of
        /// countdown before the first particle.
        /// </summary>
        float timeToNextBurst = 0;
        float timeBetweenParticles = 0.1f;
        /// <summary>
        /// Raises particle speed in EmitParticleVersion2: the default of 3 gives (2 + 3) * 3 = 15
        /// as the speed factor.
        /// </summary>
        int burstHeight = 3;

        float intensity = 0.2f;
        /// <summary>
        /// Always equals 1 - intensity; EmitParticleVersion1 uses it to widen the random delay
        /// between particles at low intensity.
        /// </summary>
        float maxMinusIntensity = 0.8f;

        Texture currentIcon = null;

        bool emitterActive = false;
        /// <summary>
        /// Master switch: while it is false nothing is emitted, and EmitterOn ignores changes.
        /// </summary>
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
                // Zeroing the particle timer makes the next particle come one frame after the
                // burst gate opens, not after a leftover delay.
                if (emitterActive && (emitterOn != value))
                {
                    emitterOn = value;
                    timeToNextParticle = 0;
                }
            }
        }

        void Start()
        {
            rect = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();

            for (int i = 0; i < numParticles; ++i)
            {
                MakeParticle();
            }
        }

        public float Intensity
        {
            set
            {
                intensity = value;
                // Clamps to 0.1..1: 1.5 gives intensity 1 and maxMinusIntensity 0; 0.05 gives 0.1
                // and 0.9.
                intensity = (intensity > 1) ? 1 : intensity;
                intensity = (intensity < 0.1f) ? 0.1f : intensity;
                maxMinusIntensity = 1 - intensity;
            }
        }

        public int BurstSize
        {
            set
            {
                // Zero or less stops EmitParticleVersion2 at once; any other new size is only used
                // when the current burst runs out and particlesToEmit is refilled.
                particleBurstSize = value;
            }
        }

        public float TimeBetweenBursts
        {
            set
            {
                timeBetweenBursts = value;
            }
        }

        public int BurstHeight
        {
            set
            {
                burstHeight = value;
            }
        }

        void MakeParticle()
        {
            Particle2D p = Instantiate(emissionTemplate);
            // Parenting to the emitter keeps each copy inside this emitter's UI hierarchy.
            p.transform.SetParent(transform);
            availableParticles.Add(p);
        }

        public void SetIcon(int effectIndex)
        {
            currentIcon = null;
            // An index past the end of particleIcons leaves currentIcon null, and later particles
            // get a null texture.
            if (effectIndex < particleIcons.Count)
            {
                currentIcon = particleIcons[effectIndex];
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Emission runs before recycling, so a particle that dies this frame rejoins the pool
            // only after this frame's shot.
            EmitParticleVersion2();

            // Dead particles are gathered first because removing them from activeParticles inside
            // its own foreach would throw.
            List<Particle2D> particlesToRecycle = new List<Particle2D>();

            foreach (Particle2D p in activeParticles)
            {
                if (!p.IsAlive)
                {
                    particlesToRecycle.Add(p);
                }
            }

            foreach (Particle2D p in particlesToRecycle)
            {
                activeParticles.Remove(p);
            }
            availableParticles.AddRange(particlesToRecycle);
        }

        /// <summary>
        /// Continuous stream with no bursts: one particle per random delay, with intensity passed
        /// as every Emit modifier and 1 as the deceleration point.
        /// </summary>
        void EmitParticleVersion1()
        {
            if (emitterActive && emitterOn)
            {
                timeToNextParticle -= Time.deltaTime;
                if (timeToNextParticle < 0)
                {
                    if (availableParticles.Count > 0)
                    {
                        activeParticles.Add(availableParticles[0]);
                        Emit(availableParticles[0], intensity, intensity, intensity, intensity, 1);
                        availableParticles.RemoveAt(0);
                    }

                    // With intensity 0.2 (maxMinusIntensity 0.8) the next delay falls in 0.42..0.9
                    // s; at intensity 1 it is always 0.1 s.
                    float min = 0.1f + 0.4f * maxMinusIntensity;
                    float max = 0.1f + 1 * maxMinusIntensity;

                    timeToNextParticle = UnityEngine.Random.Range(min, max);
                }
            }
        }

        void EmitParticleVersion2()
        {
            if (particleBurstSize <= 0) { return; }

            if (emitterActive && emitterOn)
            {
                // Particles in a burst are spaced timeBetweenParticles apart; between bursts only
                // the burst timer counts down.
                if (timeToNextBurst < 0)
                {
                    timeToNextParticle -= Time.deltaTime;
                    if (timeToNextParticle < 0)
                    {
                        if (availableParticles.Count > 0)
                        {
                            activeParticles.Add(availableParticles[0]);
                            float baseScaleMod = 0.1f;
                            // This value goes to Emit's speedMod parameter and baseScaleMod to its
                            // scaleMod, so burstHeight 3 gives a speed of 0.25 + 0.5 * 15 = 7.75.
                            float scaleMod = (2 + burstHeight) * 3.0f;
                            float accelMod = 0f;
                            float decelMod = 10;
                            float beginDecelAt = 0.25f;
                            Emit(availableParticles[0], baseScaleMod, scaleMod, accelMod, decelMod, beginDecelAt);
                            availableParticles.RemoveAt(0);
                        }

                        // Reset whether or not a particle was free, so a shot on an empty pool
                        // still uses up a place in the burst.
                        timeToNextParticle = timeBetweenParticles;
                        particlesToEmit--;

                        if (particlesToEmit <= 0)
                        {
                            timeToNextBurst = timeBetweenBursts;
                            particlesToEmit = particleBurstSize;
                        }
                    }
                }
                else
                {
                    timeToNextBurst -= Time.deltaTime;
                }

            }
        }

        void Emit(Particle2D particle,
            float scaleMod, float speedMod, float accelMod, float decelMod, float decelAt)
        {
            Particle2DData data = new Particle2DData();
            data.startScale = new Vector3(0.1f, 0.1f, 0.1f);
            // With scaleMod 0.1 the target scale falls in 0.5..0.525; the particle grows from 0.1
            // at a rate between 0.5 and that scale.
            float scale = UnityEngine.Random.Range(0.5f, 0.5f + (0.25f * scaleMod));
            data.targetscale = new Vector3(scale, scale, scale);
            data.scaleRatePerSec = UnityEngine.Random.Range(0.5f, scale);
            
            // x in -0.2..0.2 against y in 0.7..1 keeps the normalized direction within about 16
            // degrees of straight up before it is scaled by speed.
            Vector2 v2Dir = new Vector2(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(0.7f, 1.0f));
            data.velocity = v2Dir.normalized * ( 0.25f + (0.5f * speedMod));

            data.accelerationRate = 0.5f + (0.5f * accelMod);
            // The Version2 arguments give an acceleration rate of 0.5 and a deceleration rate of
            // 0.5 + 0.5 * 10 = 5.5.
            data.decelerationRate = 0.5f + (0.5f * decelMod);
            data.beginDecelerationAt = decelAt;

            data.startAlpha = 1.0f;
            data.peakAlpha = 0.9f;
            data.timeToPeakAlpha = 1.0f;
            data.timeToDropOffAlpha = 0.4f;
            data.alphaDelta = 0.0f;

            // The integer overload of Range returns 4 to 15, since the upper bound is excluded.
            data.rotationDegreesPerSec = UnityEngine.Random.Range(4, 16);

            data.dieOnTransparent = true;
            data.lifespan = UnityEngine.Random.Range(1.5f, 2.5f);

            Vector2 v2PosOffset = rect.anchoredPosition;         
            // Horizontal jitter leans to the right, from -10 to 30 units, and only this x offset
            // is handed to the particle as its position.
            float fRandomHorizontal = UnityEngine.Random.Range(-10f, 30f);
            v2PosOffset.x += fRandomHorizontal;

            Vector2 v2Off = new Vector2(fRandomHorizontal, 0);

            particle.Activate(v2Off, currentIcon, data);
        }
    }
}
