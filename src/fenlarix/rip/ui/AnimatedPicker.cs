using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Scales and fades a carousel's images by their distance from the centre of its scroll view:
    /// the centred image is full size and opaque, images a falloff distance away or more are at the
    /// minimum. The images are handed over by the controller that builds the carousel.
    /// </summary>
    public sealed class AnimatedPicker : MonoBehaviour
    {
        #region SerializeField

        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private float falloffDistance = 300f;
        [SerializeField, Range(0.0f, 1.0f)]
        private float minAlpha = 0.3f;
        [SerializeField]
        private float minSize = 0.6f;
        [SerializeField]
        private float maxSize = 1.0f;

        #endregion

        private Image[] images = new Image[0];

        private void Awake()
        {
            if (null == scrollRect)
                scrollRect = GetComponentInChildren<ScrollRect>();
        }

        private void OnEnable()
        {
            if (null != scrollRect)
                scrollRect.onValueChanged.AddListener(OnScroll);
        }

        private void OnDisable()
        {
            if (null != scrollRect)
                scrollRect.onValueChanged.RemoveListener(OnScroll);
        }

        /// <summary>
        /// Replaces the animated images and applies their look for the current scroll position.
        /// </summary>
        public void SetImages(Image[] images)
        {
            this.images = images ?? new Image[0];
            OnScroll(Vector2.zero);
        }

        /// <summary>
        /// Called whenever the scroll view moves; the position itself is not needed, only where
        /// each image now sits.
        /// </summary>
        public void OnScroll(Vector2 position)
        {
            if (null == scrollRect)
                return;
            RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
            Vector3 centre = view != null ? view.TransformPoint(view.rect.center) : scrollRect.transform.position;

            foreach (Image image in images)
            {
                if (null == image)
                    continue;
                Vector3 offset = image.transform.position - centre;
                float distance = scrollRect.horizontal && !scrollRect.vertical ? Mathf.Abs(offset.x)
                               : scrollRect.vertical && !scrollRect.horizontal ? Mathf.Abs(offset.y)
                               : offset.magnitude;
                float t = falloffDistance > 0f ? Mathf.Clamp01(distance / falloffDistance) : 1f;

                float size = Mathf.Lerp(maxSize, minSize, t);
                image.transform.localScale = new Vector3(size, size, 1f);
                Color colour = image.color;
                colour.a = Mathf.Lerp(1f, minAlpha, t);
                image.color = colour;
            }
        }
    }
}
