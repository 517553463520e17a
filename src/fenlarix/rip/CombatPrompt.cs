/*
 * Drives a timed on-screen prompt made of rotating image parts that can follow a world object.
 * ActivatePrompt pre-rotates each part backwards by the spin it will make over the given time and
 * shows its images. Update then spins the parts, blends their colours and counts the time down,
 * moving to Completed once the time runs out. PromptClicked and expiry both hide the images, and
 * callers read state to see how the prompt ended. The file also holds serialisable length and
 * sweetspot data for three bars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public sealed class CombatPrompt : MonoBehaviour
    {
        [SerializeField] eCombatPromptType combatPromptType;
        [SerializeField] List<CombatPromptPart> parts;

        /// <summary>
        /// rpm is revolutions per minute, and initialRotation is the z angle in degrees that the
        /// part reaches as the timer ends. The two colours are the endpoints of the blend.
        /// </summary>
        [System.Serializable]
        public struct CombatPromptPart
        {
            public RectTransform rect;
            public float rpm;
            public float initialRotation;
            public Color startColour;
            public Color endColour;
        }

        eCombatPromptState currentState;
        float initialDuration;
        float currentDuration;
        /// <summary>
        /// Pixel rect of the parent canvas, captured in Start. It stays empty if no parent Canvas
        /// is found, and the zero size then places a tracked prompt at the origin.
        /// </summary>
        Rect rootCanvasRect;
        GameObject objectToTrack;

        public eCombatPromptType promptType
        {
            get { return combatPromptType; }
        }

        public eCombatPromptState state
        {
            get { return currentState; }
        }

        public void ResetPrompt()
        {
            currentState = eCombatPromptState.Inactive;
            currentDuration = 0.0f;
            initialDuration = 0.0f;
        }

        public void ActivatePrompt(float time)
        {
            initialDuration = time;
            currentDuration = initialDuration;

            ///ENABLE ALL OBJECTS
            foreach (var part in parts)
            {
                // Example: an rpm of 60 spins 360 degrees a second, so a 2-second prompt starts
                // 720 degrees behind initialRotation. Update's spin brings it back there as the
                // time reaches zero.
                float initialRotation = -(currentDuration * ((360.0f * part.rpm / 60.0f))) + part.initialRotation;
                part.rect.rotation = Quaternion.Euler(0.0f, 0.0f, initialRotation);

                Image image = part.rect.GetComponent<Image>();
                if (image != null)
                    image.enabled = true;
            }

            currentState = eCombatPromptState.Active;
        }

        public void SetGameObjectToTrack(GameObject inObject)
        {
            objectToTrack = inObject;

            this.TrackObject();
        }

        public void PromptClicked()
        {
            this.DisablePromptParts();
            currentState = eCombatPromptState.Clicked;
        }

        void Start()
        {
            Canvas parentCanvas = GetComponentInParent<Canvas>();
            if (parentCanvas)
            {
                this.rootCanvasRect = parentCanvas.pixelRect;
            }

            objectToTrack = null;
            this.DeactivatePrompt();
        }

        void Update()
        {
            if (currentState == eCombatPromptState.Active)
            {
                if (objectToTrack != null)
                {
                    this.TrackObject();
                }

                // Checking initialDuration also keeps the colour ratio below from dividing by
                // zero. A prompt activated with zero time completes on its first active frame.
                if (currentDuration > 0f && initialDuration > 0f)
                {
                    ///UPDATE ACTIVE STATE
                    foreach (var part in parts)
                    {
                        float rotZ = (Time.deltaTime * (360.0f * part.rpm / 60.0f));
                        part.rect.transform.Rotate(Vector3.forward, rotZ);

                        Image image = part.rect.GetComponent<Image>();
                        if (image != null)
                        {
                            // The ratio falls from 1 to 0 as time runs down, so a part starts at
                            // startColour and ends at endColour, and at half time it is midway
                            // between them.
                            Color result = Color.Lerp(part.endColour, part.startColour, currentDuration / initialDuration);
                            image.color = result;
                        }
                    }

                    currentDuration -= Time.deltaTime;
                }
                else
                {
                    CompletePromptLifecycle();
                }
            }
        }

        void CompletePromptLifecycle()
        {
            DisablePromptParts();
            currentState = eCombatPromptState.Completed;
        }

        void DeactivatePrompt()
        {
            this.DisablePromptParts();
            currentState = eCombatPromptState.Inactive;
        }

        private void DisablePromptParts()
        {
            ///DISABLE ALL OBJECTS
            foreach (var part in parts)
            {
                Image image = part.rect.GetComponent<Image>();
                if (image != null)
                    image.enabled = false;
            }
        }

        private void TrackObject()
        {
            if (this.objectToTrack != null)
            {
                RectTransform transform = GetComponent<RectTransform>();
                Vector3 p = this.objectToTrack.transform.position;

                if (transform != null)
                {
                    Vector3 point = Camera.main.WorldToViewportPoint(p);
                    Vector3 anchorPoint = Vector3.zero;
                    // Viewport coordinates run from 0 to 1, so subtracting half the canvas size
                    // gives an offset from the canvas centre. For example, a width of 1920 and an
                    // x of 0.75 give 1440 - 960 = 480.
                    anchorPoint.x = (point.x * this.rootCanvasRect.width) - (this.rootCanvasRect.width * 0.5f);
                    anchorPoint.y = (point.y * this.rootCanvasRect.height) - (this.rootCanvasRect.height * 0.5f);

                    transform.anchoredPosition = anchorPoint;
                }
            }
        }
    }

    [System.Serializable]
    public class ActiveReloadBarPartData
    {
        public float length = 20.0f;
        public float sweetspot = 0.5f;

        public ActiveReloadBarPartData(float inLength, float inSweetspot)
        {
            this.length = inLength;
            this.sweetspot = inSweetspot;
        }
    }

    [System.Serializable]
    public class ActiveReloadBarData
    {
        public ActiveReloadBarPartData backBar;
        public ActiveReloadBarPartData dodgeBar;
        public ActiveReloadBarPartData strikeBar;

        /// <summary>
        /// Default lengths for the three bars; every sweetspot starts at 0.
        /// </summary>
        public ActiveReloadBarData()
        {
            this.backBar = new ActiveReloadBarPartData(0.0f, 0.0f);
            this.dodgeBar = new ActiveReloadBarPartData(0.45f, 0.0f);
            this.strikeBar = new ActiveReloadBarPartData(0.25f, 0.0f);
        }
    }
}
