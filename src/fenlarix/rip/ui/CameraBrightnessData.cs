/*
 * Holds a brightness value (default 1) and a contrast value (default 0); UpdateBrightnessSettings
 * hands the brightness value to a BrightnessComponent.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
	public sealed class CameraBrightnessData
    {
        [SerializeField]
        private float _brightness = 1f;
        [SerializeField]
        private float _contrast = 0f;
        
        public void UpdateBrightnessSettings(BrightnessComponent brightness)
        {
            brightness.SetBrightness(_brightness);
        }

        public float Brightness
        {
            get => this._brightness;
            set => this._brightness = value;
        }
    }
}
