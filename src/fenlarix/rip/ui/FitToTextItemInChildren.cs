/*
 * Resizes this rect once to fit its TextMeshPro children, including inactive ones. This happens at
 * the end of the first frame after Start, so layout has already run. Each text gets its own
 * preferred width and the tallest preferred height. This rect takes the widest width and the
 * tallest height times the number of texts.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class FitToTextItemInChildren : MonoBehaviour
    {
        private RectTransform _rect;
        private void Awake() { _rect = GetComponent<RectTransform>(); }
        private void Start() { StartCoroutine(DoOnFirstFrameCoroutine()); }
        private IEnumerator DoOnFirstFrameCoroutine()
        {
            yield return new WaitForEndOfFrame();

            TextMeshProUGUI[] text = GetComponentsInChildren<TextMeshProUGUI>(true);

            if (text.Length > 0)
            {
                float height = 0;
                float verticalMargin = 0.0f;
                float width = 0;

                Canvas.ForceUpdateCanvases();
                foreach (TextMeshProUGUI t in text)
                {
                    height = Mathf.Max(t.preferredHeight, height);
                    width = Mathf.Max(t.preferredWidth, width);
                }

                height += verticalMargin;


                foreach (TextMeshProUGUI t in text)
                {
                    t.rectTransform.sizeDelta = new Vector2(t.preferredWidth, height);
                    // Each text needs at least one child transform, or GetChild throws.
                    RectTransform rTransform = (RectTransform)t.rectTransform.GetChild(0);
                    if (rTransform)
                    {
                        Vector2 childPos = rTransform.anchoredPosition;
                        childPos.y += verticalMargin;
                        rTransform.anchoredPosition = childPos;
                    }
                }

                // Example: two texts with a tallest height of 20 give a rect height of 40 and an
                // anchored y of 10, half of one text's height.
                float halfHeight = height;
                height *= text.Length;

                _rect.sizeDelta = new Vector2(width, height);
                _rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, halfHeight * 0.5f);
            }
        }

    }
}
