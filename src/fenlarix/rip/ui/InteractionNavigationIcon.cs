/*
 * Drives a navigation icon that shows a single level-transition sprite, rotated to the point's
 * orientation. Instead of Unity's Awake, its setup runs through the StageCoordinator scene-setup
 * sequence: it registers on Awake, does its scale setup in OnAwake, and unregisters itself when
 * setup completes. Hover and select share one scale pulse. A select pulse ends by calling Select,
 * and the _selectionPending flag blocks further hover, reset and select calls until Select clears
 * it.
 */
using System.Collections.Generic;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    [ExecuteInEditMode]
    public sealed class InteractionNavigationIcon : MonoBehaviour, IInteractionIcon, ISceneSetup, IPointerEnterHandler, IPointerExitHandler
    {
        //
        // Inspector variables
        //
        [SerializeField]
        private Sprite _levelTransitionInteractionSprite;
        [SerializeField]
        private InteractionIconAnimDataSO _animData;

        [SerializeField]
        private Transform _iconImage;
        // Use to restore
        [SerializeField, HideInInspector]
        private List<IconTextAnimationController> _textAnimationControllerList;

        [SerializeField, HideInInspector]
        private List<InteractionData> _interactionDataList;
        [SerializeField, HideInInspector]
        private InteractionData _currentSelectedInteractionData;
        [SerializeField, HideInInspector]
        private InteractionPointData _interactionPointData;

        /// <summary>
        /// Set by Initialise for Left-oriented points. DoAwakeSetup and PlayHoverAnim negate the y
        /// scale from it, so the flip only reaches the start scale if Initialise ran before
        /// DoAwakeSetup.
        /// </summary>
        private bool flipVertical = false;
        private Vector3 _iconImageStartScale;
        // Using Quaternions just so we can easily set it back
        private Quaternion _pointerImageStartRotation;
        //
        // Private fields
        //
        [SerializeField]
        private GameObject _iconRootGO;
        /// <summary>
        /// Set when a select pulse starts. While true, OnSelected, OnHover and OnReset return
        /// early. Select clears it only if the interaction did not start or disables after use, so
        /// otherwise it stays set.
        /// </summary>
        private bool _selectionPending;

        public List<InteractionData> InteractionDataList => _interactionDataList;
        
        SceneSetupPriority ISceneSetup.Priority => SceneSetupPriority.Default;

        /// <summary>
        /// Cleared by OnSceneBeacon and set by OnSceneSetupComplete. Every setup phase returns
        /// early once it is set, so a second setup pass for the same scene is skipped.
        /// </summary>
        private bool sceneSetupDone;
        
        /// <summary>
        /// Set in OnApplicationQuit so that OnDestroy skips calling back into the coordinator
        /// during shutdown.
        /// </summary>
        private bool applicationQuitting;

        #region Unity calls
        
        void ISceneSetup.Register()
        {
            Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface(this);
        }

        void ISceneSetup.Unregister()
        {
            if (Singleton<StageCoordinator>.Instance)
            {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface(this);
            }
        }

        void ISceneSetup.OnSceneBeacon()
        {
            sceneSetupDone = false;
        }

        void ISceneSetup.OnAwake()
        {
            if (sceneSetupDone)
            {
                return;
            }
            
            DoAwakeSetup();
        }

        void ISceneSetup.OnInitialise()
        {
            if (sceneSetupDone)
            {
                return;
            }
        }

        void ISceneSetup.OnStart()
        {
            if (sceneSetupDone)
            {
                return;
            }
        }

        /// <summary>
        /// Marks setup done and unregisters, so the coordinator stops calling this icon until it is
        /// registered again.
        /// </summary>
        void ISceneSetup.OnSceneSetupComplete()
        {
            if (sceneSetupDone)
            {
                return;
            }
            
            sceneSetupDone = true;
            (this as ISceneSetup).Unregister();
        }

        /// <summary>
        /// Registers only in play mode, so editor-mode instances created through ExecuteInEditMode
        /// never join the scene-setup sequence.
        /// </summary>
        private void Awake()
        {
            if (Application.isPlaying)
            {
                (this as ISceneSetup).Register();
            }
        }

        private void OnDestroy()
        {
            if (Application.isPlaying && !applicationQuitting)
            {
                (this as ISceneSetup).Unregister();
            }
        }
        
        private void OnApplicationQuit()
        {
            applicationQuitting = true;
        }
        
        #endregion

        /// <summary>
        /// Captures the resting scale. When flipped, y is negated, for example (1, 1, 1) becomes
        /// (1, −1, 1), and OnReset applies it straight away.
        /// </summary>
        private void DoAwakeSetup()
        {
            
            _iconImageStartScale = _iconImage.localScale;

            if (flipVertical)
            {
                _iconImageStartScale.y = -_iconImageStartScale.y;
                OnReset();
            }
        }
        
        /// <summary>
        /// Points the icon along the corridor direction and copies the interaction entries. It
        /// selects the first entry, so at least one InteractionData is required.
        /// </summary>
        public void Initialise(IInteractionGUI interactionGui, InteractionPointData interactionPointData)
        {
            _interactionPointData = interactionPointData;
            _textAnimationControllerList = new List<IconTextAnimationController>();
            _interactionDataList = new List<InteractionData>();

            // Rotate the icon to depict the direction of the corridor
            _iconImage.localRotation = interactionPointData.GetOrientationVector();

            if (interactionPointData.Orientation == InteractionIconOrientation.Left)
            {
                flipVertical = true;
            }


            var interactionDataCount = _interactionPointData.InteractionDataList.Count;

            InteractionData interactionData;
            var sceneSetupInterfaces = new List<IInteractionGUI> {interactionGui};

            for (var nInteractionData = 0; nInteractionData < interactionDataCount; nInteractionData++)
            {
                interactionData = _interactionPointData.InteractionDataList[nInteractionData];

                InteractionDataList.Add(interactionData);
            }
            _currentSelectedInteractionData = _interactionPointData.InteractionDataList[0];

            // Set the icon image and sprite - using first interaction data
            var iconImage = _iconImage.GetComponent<Image>();
            iconImage.sprite = GetSpriteFromInteractionType(_currentSelectedInteractionData.InteractionType);
        }
        /// <summary>
        /// Returns the level-transition sprite whatever type is passed.
        /// </summary>
        public Sprite GetSpriteFromInteractionType(Interaction.InteractionType eInteractionType)
        {
            return _levelTransitionInteractionSprite;
        }

        public void OnSelected()
        {
            if (_selectionPending)
                return;
            _selectionPending = true;
            PlayHoverAnim();
        }

        public void OnReset()
        {
            if (_selectionPending)
                return;
            _iconImage.localScale = _iconImageStartScale;
        }
        
        public void OnHover()
        {
            if (_selectionPending)
                return;
            
            PlayHoverAnim();
        }
        
        Sequence sequence;
        
        /// <summary>
        /// Kills any running pulse without completing it, so a new hover restarts the animation
        /// instead of stacking. SetUpdate(true) keeps it running on unscaled time.
        /// </summary>
        private void PlayHoverAnim()
        {
            if (sequence != null)
            {
                sequence.Kill(false);
            }
            
            // Scale in
            sequence = DOTween.Sequence();
            
            sequence.SetUpdate(true);

            var upScale = new Vector3(_animData.IconScaleUpSize.x,
                _animData.IconScaleUpSize.y,
                _animData.IconScaleUpSize.z);

            // Keeps a flipped icon flipped while it grows. For example, an up size of (1.2, 1.2,
            // 1) becomes (1.2, −1.2, 1).
            if (flipVertical)
            {
                upScale.y = -upScale.y;
            }
            
            sequence.Append(_iconImage
                .DOScale(upScale, _animData.IconScaleUpTime)
                .SetEase(_animData.IconScaleUpEaseType));

            sequence.
                Append(
                _iconImage.DOScale(_iconImageStartScale, _animData.IconScaleDownTime)
                .SetDelay(_animData.IconScaleHoldTime)
                .SetEase(_animData.IconScaleDownEaseType));

            // Only a pulse started by OnSelected ends in Select. A plain hover just plays the
            // roll-on sound.
            if (_selectionPending)
            {
                AkSoundEngine.PostEvent(AkEventId.PLAY_NAV_ICON_SELECT, gameObject);
                sequence.AppendCallback(OnSelectAnimComplete);
            }
            else
            {
                AkSoundEngine.PostEvent(AkEventId.PLAY_NAV_ICON_ROLLON, gameObject);
            }

            sequence.Play();
        }
        
        private void OnSelectAnimComplete()
        {
            Select();
        }

        #region Interaction callbacks

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        #endregion

        public void Show(IInteraction interaction)
        {
            if (_iconRootGO)
            {
                _iconRootGO.SetActive(true);
            }
        }

        public void Hide(IInteraction interaction)
        {
            if (_iconRootGO)
            {
                _iconRootGO.SetActive(false);
            }
        }
        
        /// <summary>
        /// Hands the first interaction to the interactable object and tells the HUD when it starts.
        /// The pending flag is released on failure or for one-shot interactions, so those icons
        /// respond to hover again.
        /// </summary>
        public void Select()
        {
            var interactionStarted = _interactionPointData.InteractableObject.OnUISelect(_currentSelectedInteractionData.InteractionComponent);
            
            if (interactionStarted)
            {
                Singleton<HUD>.Instance.OnInteractionStarted(_currentSelectedInteractionData.InteractionComponent.Get());
            }

            if (interactionStarted == false || _currentSelectedInteractionData.InteractionComponent.DisableAfterUse)
            {
                _selectionPending = false;
            }
        } 
    }
}
