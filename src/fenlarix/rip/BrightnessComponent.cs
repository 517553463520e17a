using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Camera image effect that scales the picture's brightness with brightnessShader (set from the
    /// HUD); 1 leaves the picture unchanged.
    /// </summary>
    public sealed class BrightnessComponent : MonoBehaviour
    {
        public Shader brightnessShader;

        [SerializeField]
        private float brightness = 1f;

        public void SetBrightness(float value)
        {
            brightness = value;
        }
    }
}
