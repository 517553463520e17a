/*
 * Makes a group of best-fit UI Text items share one font size. A frame after each pass, it finds
 * the smallest size that best fit chose for any active item and caps every item's maximum at it.
 * Awake caches each item's authored min and max sizes. On each resize callback from the
 * DetectScreenResize component, which is added if absent, those authored limits are restored
 * before the shared cap is recomputed, so the group can grow again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.evralia.utils
{
    public sealed class GroupedTextSize : MonoBehaviour
    {
        [SerializeField] private Text[] groupedTextItems = null;

        DetectScreenResize detectScreenResize;

        private bool isInitialised = false;

        private int[] groupedTextItemMinSizes;
        private int[] groupedTextItemMaxSizes;

        private void Awake()
        {
            this.detectScreenResize = GetComponent<DetectScreenResize>();

            if (this.detectScreenResize == null)
                this.detectScreenResize = gameObject.AddComponent<DetectScreenResize>();

            this.CacheResizeTextSizes();
        }

        void Start()
        {
            this.SetTextSize();
            this.detectScreenResize.onScreenResizeDetected += OnScreenResizeDetected;
        }

        void SetTextSize()
        {
            // On the first pass the authored limits are still in place. Later passes restore them
            // and invalidate the cached generator so that best fit runs again instead of staying
            // at the previous cap.
            if (isInitialised)
            {
                for (int i = 0; i < groupedTextItems.Length; i++)
                {
                    Text textItem = groupedTextItems[i];

                    textItem.resizeTextMinSize = this.groupedTextItemMinSizes[i];
                    textItem.resizeTextMaxSize = this.groupedTextItemMaxSizes[i];
                    textItem.cachedTextGenerator.Invalidate();
                }
            }

            StartCoroutine(SetTextSizeCoroutine());
        }

        IEnumerator SetTextSizeCoroutine()
        {
            // Wait a frame to allow layout changes.
            yield return null;

            // Starts above any realistic size. If no item is active and enabled, the cap written
            // below stays at 1000.
            int _minSize = 1000;

            for (int i = 0; i < groupedTextItems.Length; i++)
            {
                Text _currentlyProcessingText = groupedTextItems[i];

                if (_currentlyProcessingText.isActiveAndEnabled && _minSize > _currentlyProcessingText.cachedTextGenerator.fontSizeUsedForBestFit)
                    _minSize = _currentlyProcessingText.cachedTextGenerator.fontSizeUsedForBestFit;
            }

            for (int i = 0; i < groupedTextItems.Length; i++)
            {
                // Example: best-fit sizes of 24, 18 and 30 give every item, inactive ones
                // included, a maximum of 18.
                groupedTextItems[i].resizeTextMaxSize = _minSize;
            }

            this.isInitialised = true;
        }

        void OnScreenResizeDetected()
        {
            this.SetTextSize();
        }

        void CacheResizeTextSizes()
        {
            this.groupedTextItemMaxSizes = new int[this.groupedTextItems.Length];
            this.groupedTextItemMinSizes = new int[this.groupedTextItems.Length];

            for (int i = 0; i < groupedTextItems.Length; i++)
            {
                Text textItem = groupedTextItems[i];
                this.groupedTextItemMinSizes[i] = textItem.resizeTextMinSize;
                this.groupedTextItemMaxSizes[i] = textItem.resizeTextMaxSize;
            }
        }
    }
}
