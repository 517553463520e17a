// Stand-in for UnityEngine.Timeline's TimelineClip (Unity engine): a clip's place on its track and its asset.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>Start, duration and ease/blend ramps of one clip; weight ramps linearly over the longer of ease and blend.</summary>
    [Serializable]
    public sealed class TimelineClip
    {
        [SerializeField] double m_Start, m_Duration, m_ClipIn, m_TimeScale = 1.0;
        [SerializeField] double m_EaseInDuration, m_EaseOutDuration, m_BlendInDuration, m_BlendOutDuration;
        [SerializeField] Object m_Asset;
        [SerializeField] string m_DisplayName;
        [NonSerialized] TrackAsset m_ParentTrack;

        public double start { get => m_Start; set => m_Start = Math.Max(0, value); }
        public double duration { get => m_Duration; set => m_Duration = Math.Max(0, value); }
        public double end => m_Start + m_Duration;
        public double clipIn { get => m_ClipIn; set => m_ClipIn = Math.Max(0, value); }
        public double timeScale { get => m_TimeScale; set => m_TimeScale = value; }
        public string displayName { get => m_DisplayName; set => m_DisplayName = value; }
        public Object asset { get => m_Asset; set => m_Asset = value; }
        public Object underlyingAsset { get => m_Asset; set => m_Asset = value; }
        public TrackAsset parentTrack { get => m_ParentTrack; set => m_ParentTrack = value; }
        public ClipCaps clipCaps => m_Asset is ITimelineClipAsset c ? c.clipCaps : ClipCaps.None;
        public double easeInDuration { get => m_EaseInDuration; set => m_EaseInDuration = Math.Max(0, value); }
        public double easeOutDuration { get => m_EaseOutDuration; set => m_EaseOutDuration = Math.Max(0, value); }
        public double blendInDuration { get => m_BlendInDuration; set => m_BlendInDuration = Math.Max(0, value); }
        public double blendOutDuration { get => m_BlendOutDuration; set => m_BlendOutDuration = Math.Max(0, value); }
        public double mixInDuration => Math.Max(m_EaseInDuration, m_BlendInDuration);
        public double mixOutDuration => Math.Max(m_EaseOutDuration, m_BlendOutDuration);

        /// <summary>0 → 1 over mixInDuration from start.</summary>
        public float EvaluateMixIn(double time)
        {
            double m = mixInDuration;
            // The weight here is a straight line from 0 to 1, whereas Unity evaluates the clip's
            // mix-in curve, which by default eases in and out.
            return m > 0 && time < m_Start + m ? (float)Math.Clamp((time - m_Start) / m, 0, 1) : 1f;
        }

        /// <summary>1 → 0 over mixOutDuration before end.</summary>
        public float EvaluateMixOut(double time)
        {
            double m = mixOutDuration;
            // EvaluateMixOut is also a straight ramp here, whereas Unity evaluates the clip's
            // mix-out curve.
            return m > 0 && time > end - m ? (float)Math.Clamp((end - time) / m, 0, 1) : 1f;
        }

        /// <summary>Timeline time to the clip's local time.</summary>
        public double ToLocalTime(double time) => (time - m_Start) * m_TimeScale + m_ClipIn;

        public override string ToString() => m_DisplayName ?? base.ToString();
    }
}
