/*
 * Holds the fade prefab's references and thresholds that FadeOut reads during Init and while
 * updating the loading items.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class FadeOutData : MonoBehaviour
    {
       [SerializeField] public CanvasGroup overlay;
       [SerializeField] public CanvasGroup loadingItems;
       [SerializeField] public CanvasGroup[] backdrops;
       [SerializeField] public float loadingItemsFadeThresholdMin = 0.50f;
       [SerializeField] public float loadingItemsFadeThresholdMax = 1f;
    }
}
