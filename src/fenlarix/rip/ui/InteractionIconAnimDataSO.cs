/*
 * Tuning asset for an interaction icon animation: icon scale up, hold and scale down timings and
 * eases, pointer rotation times and angles for each direction, and fade timing, count and alpha
 * levels for text items. It stores values only and exposes each through a getter.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace fenlarix.rip.ui
{
    [CreateAssetMenu( fileName = "InteractionIconAnimData", menuName = "Scriptable Objects/UI/Interaction Icon Anim Data", order = 1 )]
    public sealed class InteractionIconAnimDataSO : ScriptableObject
    {
        /// <summary>
        /// Has no default; if left empty, TextItemPrefab returns null.
        /// </summary>
        [SerializeField] GameObject             _textItemPrefab;

        /// <summary>
        /// Range attributes only clamp values edited in the Inspector; values set from code or
        /// already stored in asset files are not checked.
        /// </summary>
        [Range( 0.0f, 2.0f )] [SerializeField]
        private float                       _iconScaleUpTime;

        [SerializeField]                    Ease _iconScaleUpEaseType;

        /// <summary>
        /// A new asset starts at (0,0,0) here, unlike the alpha fields further down, which carry
        /// nonzero defaults.
        /// </summary>
        [SerializeField]                    Vector3 _iconScaleUpSize;

        [Tooltip("How long between scale up and scale down")]
        [SerializeField]                    float _iconScaleHoldTime;

        [Range( 0.0f, 2.0f )] [SerializeField]
        private float                       _iconScaleDownTime;

        [SerializeField]                    Ease _iconScaleDownEaseType;

        [Range( 0.0f, 2.0f )] [SerializeField]
        private float                       _pointerRotateCounterClockwiseTime;

        /// <summary>
        /// Angles are capped at 180 in the Inspector, while the matching rotation times are capped
        /// at 2.
        /// </summary>
        [Range( 0.0f, 180.0f )] [SerializeField]
        private float                       _pointerCounterClockwiseRotation;

        [Range( 0.0f, 2.0f )] [SerializeField]
        private float                       _pointerRotateClockwiseTime;

        [Range( 0.0f, 180.0f )] [SerializeField]
        private float                       _pointerClockwiseRotation;

        [Range( 0.0f, 2.0f )] [SerializeField]
        private float                       _alphaFadeInTime;

        /// <summary>
        /// Counted back from the end of the scale-down, per its tooltip: with a 0.5 scale-down and
        /// a 0.2 offset, the first reveal falls 0.3 into the scale-down.
        /// </summary>
        [Range( 0.0f, 2.0f )]
        [Tooltip("How long before the end of icon scale down to trigger intitial text reveal")]
        [SerializeField]                    float _initialAlphaFadeInOffsetTime;

        /// <summary>
        /// With 0.1 here and four items, the last item starts 0.3 after the first, since three gaps
        /// separate four items.
        /// </summary>
        [Range( 0.0f, 1.0f )]
        [Tooltip("Delay beteween showing each text item")]
        [SerializeField]                    float _delayBetweenTextItems;

        /// <summary>
        /// Limited to 1 through 4 in the Inspector, but a new asset starts at 0 until edited, as no
        /// default is given.
        /// </summary>
        [Range( 1, 4 )] [SerializeField]
        private int                         _numItems;

        /// <summary>
        /// Defaults to fully opaque; with the deselected default of 0.75 below, selection raises
        /// opacity by a quarter.
        /// </summary>
        [Range( 0.0f, 1.0f )]
        [Tooltip("Alpha level when selected")]
        [SerializeField]                    float _selectedItemAlpha = 1.0f;

        [Range( 0.0f, 1.0f )]
        [Tooltip("Alpha level when deselected")]
        [SerializeField]                    float _deselectedItemAlpha = 0.75f;

        public float                        IconScaleUpTime                 => _iconScaleUpTime;
        public Ease                         IconScaleUpEaseType             => _iconScaleUpEaseType;
        public Vector3                      IconScaleUpSize                 => _iconScaleUpSize;
        public float                        IconScaleHoldTime               => _iconScaleHoldTime;
        public float                        IconScaleDownTime               => _iconScaleDownTime;
        public Ease                         IconScaleDownEaseType           => _iconScaleDownEaseType;

        public float                        PointerRotateCounterClockwiseTime   => _pointerRotateCounterClockwiseTime;
        public float                        PointerCounterClockwiseRotation     => _pointerCounterClockwiseRotation;
        public float                        PointerRotateClockwiseTime          => _pointerRotateClockwiseTime;
        public float                        PointerClockwiseRotation            => _pointerClockwiseRotation;

        public float                        AlphaFadeInTime                 => _alphaFadeInTime;
        public int                          NumItems                        => _numItems;
        public GameObject                   TextItemPrefab                  => _textItemPrefab;
        public float                        InitialAlphaFadeInOffsetTime    => _initialAlphaFadeInOffsetTime;
        public float                        DelayBetweenTextItems           => _delayBetweenTextItems;
        public float                        SelectedItemAlpha               => _selectedItemAlpha;
        public float                        DeselectedItemAlpha             => _deselectedItemAlpha;

    } // InteractionIconAnimData
}
