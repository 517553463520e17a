/*
 * Single UI particle drawn as a RawImage and driven by a Particle2DData object. Activate places
 * and shows it with the data's start scale and alpha. Update then counts down the lifespan each
 * frame while the particle moves, spins, grows and fades. It stops updating once the lifespan runs
 * out or its alpha drops below zero. The data object is kept by reference and changed in place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class Particle2DData
    {
        public Vector3 startScale;
        public Vector3 targetscale;
        public float scaleRatePerSec;
        public Vector2 velocity;
        public float accelerationRate;
        public float decelerationRate; // How long does it take to decelerate? (secs).
        public float beginDecelerationAt;
        public float startAlpha;
        public float peakAlpha;
        public float timeToPeakAlpha;
        public float timeToDropOffAlpha;
        public float alphaDelta;
        public float rotationDegreesPerSec;

        public bool dieOnTransparent = true;
        public float lifespan = 2.0f;
    }

    public class Particle2D : MonoBehaviour
    {
        private RawImage icon;
        private Particle2DData data;
        private bool alive;

        private RectTransform rect;

        public Particle2D()
        {

        }

        public bool IsAlive
        { get { return alive; } }

        /// <summary>
        /// Caches the components and starts the particle dead and fully transparent, so it stays
        /// invisible until Activate.
        /// </summary>
        void Awake()
        {
            rect = GetComponent<RectTransform>();
            icon = GetComponent<RawImage>();
            Deactivate();
        }

        public void SetIcon(Texture newIcon)
        {
            if (icon != null)
            {
                icon.texture = newIcon;
            }
        }

        public void Deactivate()
        {
            alive = false;
            SetAlpha(0.0F);
        }

        public void Activate(Vector2 pos, Texture newIcon, Particle2DData inData)
        {
            SetIcon(newIcon);
            rect.anchoredPosition = pos;
            alive = true;
            // The data is stored by reference. Lifespan, deceleration timer, acceleration and
            // velocity are all changed in place, so two particles given one data object drain the
            // same values.
            data = inData;
            // This uses the alpha left from before startAlpha is applied. For example, alpha 0,
            // peakAlpha 1 and timeToPeakAlpha 0.5 give 2 per second.
            data.alphaDelta = (data.peakAlpha - icon.color.a) / data.timeToPeakAlpha;

            rect.localScale = data.startScale;
            SetAlpha(data.startAlpha);
        }

        void Update()
        {
            if (alive && data != null)
            {
                data.lifespan -= Time.deltaTime;

                // Once the lifespan passes zero, the particle stops updating but keeps its last
                // position, scale and alpha.
                if (data.lifespan < 0.0F)
                {
                    alive = false;
                }
                else
                {
                    UpdateParticle();
                }
            }
        }

        void UpdateParticle()
        {
            if (data != null)
            {

                if (data.beginDecelerationAt > 0.0F)
                {
                    data.beginDecelerationAt -= Time.deltaTime;

                    // When the delay runs out, the particle switches from speeding up to slowing
                    // down at decelerationRate.
                    if (data.beginDecelerationAt <= 0.0F)
                    {
                        data.accelerationRate = -data.decelerationRate;
                    }
                }

                // Speed changes by a fraction per second and the direction is kept: a rate of 0.5
                // over a 0.02 s frame scales speed by 1.01. The velocity itself is added once per
                // frame.
                float newMagnitude = data.velocity.magnitude * (1.0F + data.accelerationRate * Time.deltaTime);
                data.velocity = data.velocity.normalized * newMagnitude;
                rect.anchoredPosition += data.velocity;

                // Apply rotation
                rect.Rotate(Vector3.forward, data.rotationDegreesPerSec * Time.deltaTime);

                Vector3 tempScale = rect.localScale;

                // Apply scale change
                tempScale += new Vector3(1.0F, 1.0F, 1.0F) * data.scaleRatePerSec * Time.deltaTime;
                // Growth is capped at targetscale on each axis.
                tempScale.x = tempScale.x > data.targetscale.x ? data.targetscale.x : tempScale.x;
                tempScale.y = tempScale.y > data.targetscale.y ? data.targetscale.y : tempScale.y;
                tempScale.z = tempScale.z > data.targetscale.z ? data.targetscale.z : tempScale.z;
                rect.localScale = tempScale;

                float alpha = GetAlpha();

                // Apply alpha change
                alpha -= Time.deltaTime;

                // Alpha falls by one per second. The unclamped value decides death: 0.01 minus a
                // 0.02 s frame stores 0 and marks the particle dead.
                SetAlpha(alpha);

                if (alpha < 0.0F)
                {
                    alive = false;
                }
            }
        }

        private float GetAlpha()
        {
            return icon.color.a;
        }

        private void SetAlpha(float newAlpha)
        {
            Color colourWithAlpha = icon.color;
            // The value is clamped to 0..1, and the RGB of the image colour is kept.
            newAlpha = (newAlpha > 1.0F) ? 1.0F : newAlpha;
            newAlpha = (newAlpha < 0.0F) ? 0.0F : newAlpha;
            colourWithAlpha.a = newAlpha;
            icon.color = colourWithAlpha;
        }
    }
}
