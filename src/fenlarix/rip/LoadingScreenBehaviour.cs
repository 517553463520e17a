/*
 * Shows, hides and animates a loading screen made of two optional UI Text objects. Calling Enable
 * or Disable, or enabling or disabling the component itself, switches both texts' GameObjects on
 * or off, and a null text is skipped. While the component is enabled, Update fades the alpha of
 * LoadingText up and down each frame.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


namespace fenlarix.rip
{
    [DisallowMultipleComponent]
    public sealed class LoadingScreenBehaviour : MonoBehaviour
    {
        public Text LoadingFlavourText = null;
        public Text LoadingText       = null;

        void Start() { }

        public void Enable()
        {
            if (LoadingFlavourText != null)
            {
                LoadingFlavourText.gameObject.SetActive(true);
            }
            if (LoadingText != null)
            {
                LoadingText.gameObject.SetActive(true);
            }
        }

        public void Disable()
        {
            if (LoadingFlavourText != null)
            {
                LoadingFlavourText.gameObject.SetActive(false);
            }

            if (LoadingText != null)
            {
                LoadingText.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Unity calls this whenever the component becomes enabled, so enabling it shows the texts
        /// without a call to Enable. OnDisable mirrors this for hiding.
        /// </summary>
        private void OnEnable()
        {
            if(LoadingFlavourText != null)
            {
                LoadingFlavourText.gameObject.SetActive(true);
            }
            if(LoadingText != null)
            {
                LoadingText.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if(LoadingFlavourText != null)
            {
                LoadingFlavourText.gameObject.SetActive(false);
            }

            if(LoadingText != null)
            {
                LoadingText.gameObject.SetActive(false);
            }
        }
        void Update()
        {
            // Mathf.PingPong(Time.time, 1) climbs from 0 to 1 and back again every two seconds,
            // and the RGB values are kept. For example, at Time.time 1.5 the alpha is 0.5, and at
            // 2.0 it is 0.
            LoadingText.color = new Color(
                LoadingText.color.r,
                LoadingText.color.g,
                LoadingText.color.b,
                Mathf.PingPong(Time.time, 1.0f) );
        }
    }
}
