using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class Particle2DData_V2
    {
        public Vector2 startPos;
        public Vector2 startScale;
        public Vector2 targetscale;
        public Vector2 velocity;

        public float maxTravel; // How far will the Particle move from startPos before finishing?
        public float progressLimit; // How far should it move as a percentage of its max travel time? (0 - 1)
        public float decayTime;
        public float startAlpha;

        public float lateralTravel; // How far away from the straight-line path should this particle curve? Sign will dictate direction.
        public float lateralTravelWaveLength; // How many waves shold it take to reach the destination?

        public float progress; // between 0 and 1. 0 = start, 1 = end;
        public bool decaying;

        public Vector2 velocityRight = Vector2.one;
        public Vector2 truePosition = Vector2.zero;
    }

    public class Particle2D_V2 : MonoBehaviour
    {
        private RawImage icon;
        private Particle2DData_V2 data;
        private bool alive;

        private RectTransform rect;

        public Particle2D_V2()
        {

        }

        public bool IsAlive
        { get { return alive; } }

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

        public void Activate(Vector2 pos, Texture newIcon, Particle2DData_V2 inData)
        {
            SetIcon(newIcon);
            rect.anchoredPosition = pos;
            alive = true;
            data = inData;

            rect.localScale = data.startScale;
            SetAlpha(data.startAlpha);

            Vector2 normalizedVelocity = data.velocity.normalized;
            // (y, -x) is the direction turned a quarter turn clockwise, its right-hand side. The sign of
            // lateralTravel chooses the side.
            data.velocityRight = new Vector2(normalizedVelocity.y, -normalizedVelocity.x);

            // truePosition follows the straight path, and the lateral offset is added on top only
            // for display.
            data.truePosition = pos;
        }

        public void UpdateProgressLimit(float newLimit)
        {
            data.progressLimit = newLimit;
        }

        void Update()
        {
            if (alive && data != null)
            {
                // The particle is hidden, but UpdateParticle still runs this frame.
                if (data.decayTime < 0.0F)
                {
                    alive = false;
                    SetAlpha(0.0F);
                }

                UpdateParticle();
            }
        }

        void UpdateParticle()
        {
            if (data != null)
            {
                if (data.progress < data.progressLimit)
                {
                    data.truePosition += data.velocity;
                    float currentMagnitude = (data.truePosition - data.startPos).magnitude;
                    // A maxTravel of zero makes progress infinite or NaN.
                    data.progress = (currentMagnitude / data.maxTravel); // progress is normalized (0 - 1) because it's percentage.

                    // NOW - pollute this with lateral offset, to curve the particle's movement.
                    Vector2 lateralOffset = data.velocityRight * (data.lateralTravel * Mathf.Sin(Mathf.PI*data.progress));

                    // apply change in position to the rect.
                    rect.anchoredPosition = (data.truePosition + lateralOffset);


                    Vector3 tempScale = rect.localScale;
                    // The scale is only capped, never grown, so the particle stays at startScale
                    // unless that is above the target.
                    tempScale.x = tempScale.x > data.targetscale.x ? data.targetscale.x : tempScale.x;
                    tempScale.y = tempScale.y > data.targetscale.y ? data.targetscale.y : tempScale.y;
                    rect.localScale = tempScale;
                }

                if(data.decaying == false)
                {
                    if (data.progress >= data.progressLimit)
                    {
                        data.decaying = true;
                    }
                }
                else // decay into transparency.
                {
                    // Decay only counts time; the alpha is not changed until the time runs out.
                    data.decayTime -= Time.deltaTime;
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
            newAlpha = (newAlpha > 1.0F) ? 1.0F : newAlpha;
            newAlpha = (newAlpha < 0.0F) ? 0.0F : newAlpha;
            colourWithAlpha.a = newAlpha;
            icon.color = colourWithAlpha;
        }
    }
}
