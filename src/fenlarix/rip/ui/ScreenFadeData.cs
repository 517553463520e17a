/*
 * Inspector-editable settings for a screen fade: the ScreenFade type plus the fade-in, fade-out,
 * hidden and visible durations, stored as floats with no range checks here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [System.Serializable]
    public struct ScreenFadeData
    {
        [SerializeField]
        public ScreenFade.Type _type;

        [SerializeField]
        public float fadeInDuration;

        [SerializeField]
        public float fadeOutDuration;
        
        [SerializeField]
        public float hiddenDuration;
        
        [SerializeField]
        public float visibleDuration;
    }
}
