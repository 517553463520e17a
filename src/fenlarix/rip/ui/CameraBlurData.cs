/*
 * Serializable blur settings that UpdateBlurSettings copies onto a BlurOptimized effect.
 * Iterations default to 1, and downsample and size default to 0. The properties let code change
 * the values before copying.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace fenlarix.rip.ui
{
	[System.Serializable]
	public sealed class CameraBlurData
    {
        [SerializeField]
        private int blurDownsample;
        [SerializeField]
        private int blurIterations = 1;
        [SerializeField]
        private float blurSize;

        /// <summary>
        /// Values are copied as they are, with no clamping; editing this object later affects the
        /// effect only on the next call.
        /// </summary>
        public void UpdateBlurSettings(BlurOptimized blur)
        {
            blur.downsample = blurDownsample;
            blur.blurSize = blurSize;
            blur.blurIterations = blurIterations;
        }

        public int BlurDownsample
        {
            get => blurDownsample;
            set => blurDownsample = value;
        }

        public float BlurSize
        {
            get => blurSize;
            set => blurSize = value;
        }

        public int BlurIterations
        {
            get => blurIterations;
            set => blurIterations = value;
        }
    }
}
