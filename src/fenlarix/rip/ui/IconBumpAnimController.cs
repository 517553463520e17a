/*
 * Plays a two-step scale bump on a button image with DOTween. PlayAnim tweens the image to the in
 * scale, and the completion callback then tweens it to the out scale. The mode field records which
 * step is running. Durations, eases and scale factors come from the data asset.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public class IconBumpAnimController : MonoBehaviour
    {
        [SerializeField] private IconBumpAnimDataSO animData;
        [SerializeField] private Transform _buttonImageTransform;

        private BumpMode bumpMode;
        private float bumpTimer;

        private TweenCallback bumpAnimCallback;

        private float bumpInScale = 1.0f;
        private float bumpOutScale = 1.0f;

        private void Awake()
        {
            bumpMode = BumpMode.Idle;

            // Both target scales are fixed from the x scale at Awake. For example, a scale of 1
            // with factors 1.2 and 1 bumps the image to 1.2 and back to 1, with z held at 1.
            bumpInScale = _buttonImageTransform.localScale.x * animData.BumpInFactor;
            bumpOutScale = _buttonImageTransform.localScale.x * animData.BumpOutFactor;

            bumpAnimCallback = new TweenCallback(this.OnPulseAnimComplete);
        }

        public void PlayAnim()
        {
            bumpMode = BumpMode.In;

            _buttonImageTransform.DOScale(new Vector3(bumpInScale, bumpInScale, 1.0f), animData.BumpInDuration).SetEase(animData.BumpInEaseType).OnComplete(bumpAnimCallback);
        }

        private void OnPulseAnimComplete()
        {
            switch (bumpMode)
            {
                case BumpMode.In:

                    bumpMode = BumpMode.Out;

                    _buttonImageTransform.DOScale(new Vector3(bumpOutScale, bumpOutScale, 1.0f), animData.BumpOutDuration).SetEase(animData.BumpOutEaseType);

                    break;

                case BumpMode.Out:

                    bumpMode = BumpMode.Idle;

                    break;
            }
        }

        private enum BumpMode
        {
            Idle,
            In,
            Out
        }
    }
}
