/*
 * Drives a pointer-hover interaction icon that lists every interaction at one point as text items.
 * Initialise builds one text item per interaction, and RefreshActiveItems narrows them to the
 * selectable ones. Pointer enter runs OnSelected, which starts a chain: Rotate, then ScaleUpDown,
 * then ShowItem(0), then OnItemShowAnimComplete for each further active item, and finally
 * HighlightFirstItem. Pointer exit runs Reset, which stops the coroutines and tweens of that chain
 * and restores the resting pose. Entering a text item moves the selection and swaps the icon
 * sprite, and Select starts the selected interaction through the interactable object and the HUD.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// ExecuteInEditMode makes Awake run in the editor too, so the start scale is captured outside
    /// play mode as well.
    /// </summary>
    [ExecuteInEditMode]
    public sealed class InteractionListIcon : MonoBehaviour, IInteractionIcon, IPointerEnterHandler, IPointerExitHandler
    {
        //
        // Inspector variables
        //
        [SerializeField]
        private Sprite _talkInteractionSprite;
        [SerializeField]
        private Sprite _examineInteractionSprite;
        [SerializeField]
        private Sprite _levelTransitionInteractionSprite;
        [SerializeField]
        private InteractionIconAnimDataSO _animData;
        [SerializeField]
        private Transform _iconImage;
        [SerializeField]
        private Transform _pointerImage;
        [SerializeField]
        private RectTransform _textItemContainer;
        // Use to restore
        [SerializeField, HideInInspector]
        private List<InteractionIconTextItem> _interactionIconTextItemList;
        [SerializeField, HideInInspector]
        private List<InteractionData> _interactionDataList;
        [SerializeField, HideInInspector]
        private InteractionIconTextItem _selectedTextItem;
        [SerializeField, HideInInspector]
        private InteractionPointData _interactionPointData;
        [SerializeField, HideInInspector]
        private InteractionGUIType _interactionGuiType;

        /// <summary>
        /// Read once in Awake from the icon's current local scale. Reset, ScaleDown and the second
        /// half of ScaleUpDown all return to it, so it is the icon's resting scale.
        /// </summary>
        private Vector3 _iconImageStartScale;
        private Quaternion _pointerImageStartRotation = Quaternion.identity; // Using Quaternions just so we can easily set it back
        /// <summary>
        /// Makes the start scale a one-time read, so a second setup call cannot capture a scale
        /// taken mid-tween.
        /// </summary>
        private bool _isAwakeSetupComplete;
        //
        // Private fields
        //
        [SerializeField]
        private GameObject _iconRootGO;

        /// <summary>
        /// The subset of _interactionIconTextItemList that is selectable right now, rebuilt from
        /// scratch by RefreshActiveItems. Indices passed to ShowItem and OnItemShowAnimComplete
        /// refer to this list, not the full one.
        /// </summary>
        private List<InteractionIconTextItem> _activeInteractionIconTextItemList = new List<InteractionIconTextItem>();

        /// <summary>
        /// True only when the point has more than one interaction. It chooses between the animated
        /// Highlight path and a direct sprite swap when items are entered.
        /// </summary>
        private bool _isHighlightEnabled;
        /// <summary>
        /// Set while HighlightAfterDelay waits. OnItemEnter checks it so that it can cancel the
        /// pending highlight if the pointer reaches the first item first.
        /// </summary>
        private bool _isHighlightingFirstItem;

        public List<InteractionData> InteractionDataList => _interactionDataList;

        #region Unity calls

        private void Awake()
        {
            if (_isAwakeSetupComplete)
                return;
            _iconImageStartScale = _iconImage.localScale;
            _isAwakeSetupComplete = true;
        }

        private void OnDestroy()
        {
            RemoveItems();
        }
        #endregion
        private void DoAwakeSetup()
        {
            if (_isAwakeSetupComplete)
                return;
            _iconImageStartScale = _iconImage.localScale;
            _isAwakeSetupComplete = true;
        }
        /// <summary>
        /// Replaces both lists with fresh ones and adds one text item per InteractionData in source
        /// order, so the two lists stay index-aligned. An entry named "Talk", for example, yields
        /// an object named "TalkIcon". Selection defaults to the first active item, otherwise to
        /// the first item. With zero entries nothing is selected and the sprite is left as it was.
        /// </summary>
        public void Initialise(IInteractionGUI interactionGui, InteractionPointData interactionPointData)
        {
            _interactionPointData = interactionPointData;
            _interactionIconTextItemList = new List<InteractionIconTextItem>();
            _interactionDataList = new List<InteractionData>();
            var interactionDataCount = _interactionPointData.InteractionDataList.Count;
            _interactionGuiType = _interactionPointData.InteractionGuiType;

            // Runs after the lists are replaced, so objects from an earlier Initialise call are
            // removed from the container before the new items are parented there.
            RemoveItems();

            InteractionData interactionData;
            for (var nInteractionData = 0; nInteractionData < interactionDataCount; nInteractionData++)
            {
                interactionData = _interactionPointData.InteractionDataList[nInteractionData];

                var textItem = Instantiate(_animData.TextItemPrefab);
                var textItemRect = textItem.GetComponent<RectTransform>();
                textItemRect.SetParent(_textItemContainer);
                // SetParent keeps the world scale by adjusting local scale, so the scale is forced
                // back to one afterwards.
                textItemRect.SetScaleXYZ(1f, 1f, 1f);
                var interactionIconTextItem = textItem.GetComponent<InteractionIconTextItem>();
                interactionIconTextItem.Initialise(_animData, interactionData, this);
                textItem.name = interactionData.Name + "Icon";
                _interactionIconTextItemList.Add(interactionIconTextItem);
                _interactionDataList.Add(interactionData);
            }

            // For example, a single interaction gives false, so its item is highlighted without
            // animation and entering it only swaps the sprite.
            _isHighlightEnabled = interactionDataCount > 1;
            RefreshActiveItems();

            if (_activeInteractionIconTextItemList.Count > 0)
            {
                _selectedTextItem = _activeInteractionIconTextItemList[0];
            }
            else
            {
                if (_interactionIconTextItemList.Count > 0)
                    _selectedTextItem = _interactionIconTextItemList[0];
            }

            if (_selectedTextItem)
            {
                SetInteractionType(_selectedTextItem.InteractionData.InteractionType);
            }
        }

        /// <summary>
        /// Swaps the icon sprite. A type with no matching sprite sets the sprite to null.
        /// </summary>
        public void SetInteractionType(Interaction.InteractionType type)
        {
            var iconImage = _iconImage.GetComponent<Image>();
            iconImage.sprite = GetSpriteFromInteractionType(type);
        }
        
        private Sprite GetSpriteFromInteractionType(Interaction.InteractionType eInteractionType)
        {
            switch (eInteractionType)
            {
                case Interaction.InteractionType.Conversation:
                    return _talkInteractionSprite;
                case Interaction.InteractionType.Examine:
                    return _examineInteractionSprite;
                case Interaction.InteractionType.LevelTransition:
                    return _levelTransitionInteractionSprite;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Destroys the container's children immediately. It is used both when rebuilding in
        /// Initialise and when the icon itself is destroyed.
        /// </summary>
        private void RemoveItems()
        {
            for (var nItem = 0; nItem < _textItemContainer.childCount; nItem++)
            {
                _textItemContainer.DestroyChildrenImmediate();
            }
        }

        /// <summary>
        /// Runs on pointer enter. It shows the container, fills the active list if it is empty,
        /// selects the first active item and starts the Rotate chain. When nothing is selectable,
        /// the whole icon object is deactivated instead.
        /// </summary>
        public void OnSelected()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_INTERACTION_PARENT_ROLLON, gameObject);
            _textItemContainer.gameObject.SetActive(true);
            if (_activeInteractionIconTextItemList.Count == 0)
                RefreshActiveItems();

            if (_activeInteractionIconTextItemList.Count > 0)
            {
                _selectedTextItem = _activeInteractionIconTextItemList[0];
                Rotate();
            }
            else
            {
                // No available actions - deactivate
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Pulses the icon up to IconScaleUpSize and back to the start scale. The callback that
        /// reveals the first text item is placed at up + down + hold − offset from the sequence
        /// start; for example, 0.2 + 0.2 + 0.5 − 0.1 gives 0.8 seconds. A larger offset therefore
        /// shows the item earlier.
        /// </summary>
        public void ScaleUpDown()
        {
            var sequence = DOTween.Sequence();

            sequence.Append(_iconImage
                    .DOScale(_animData.IconScaleUpSize, _animData.IconScaleUpTime)
                    .SetEase(_animData.IconScaleUpEaseType));


            sequence.Append(
                    _iconImage.DOScale(_iconImageStartScale, _animData.IconScaleDownTime)
                    .SetDelay(_animData.IconScaleHoldTime)
                    .SetEase(_animData.IconScaleDownEaseType));

            // Show text item & highlight it...
            sequence.InsertCallback(_animData.IconScaleUpTime +
                                    _animData.IconScaleDownTime +
                                    _animData.IconScaleHoldTime -
                                    _animData.InitialAlphaFadeInOffsetTime,
                () => ShowItem(0));

            // SetUpdate(true) runs the sequence on unscaled time, so it still plays with
            // Time.timeScale at zero. SetTarget(this) is what lets Reset stop it with
            // DOTween.Kill(this).
            sequence.SetUpdate(true).SetTarget(this);

            sequence.Play();
        }

        public void OnRotateCounterClockwiseComplete()
        {
            ScaleUpDown();
        }

        public void ScaleUp()
        {
            _iconImage.localScale = _iconImageStartScale;
            _iconImage.DOScale(_animData.IconScaleUpSize, _animData.IconScaleUpTime)
                .SetEase(_animData.IconScaleUpEaseType);
        }

        public void ScaleDown()
        {
            _iconImage.localScale = _animData.IconScaleUpSize;
            _iconImage.DOScale(_iconImageStartScale, _animData.IconScaleDownTime)
                .SetEase(_animData.IconScaleDownEaseType);
        }

        /// <summary>
        /// Turns the pointer to the counter-clockwise angle and then to the clockwise angle, both
        /// over PointerRotateClockwiseTime, taking the shortest path each time. The first tween's
        /// completion calls ScaleUpDown, so the pulse and item reveal begin while the pointer is
        /// still swinging back.
        /// </summary>
        public void Rotate()
        {
            var sequence = DOTween.Sequence();

            TweenCallback counterClockwiseOnCompleteCB = OnRotateCounterClockwiseComplete;
            sequence.Append(_pointerImage
                    .DORotate(new Vector3(0f, 0f, _animData.PointerCounterClockwiseRotation), _animData.PointerRotateClockwiseTime, RotateMode.Fast)
                    .OnComplete(counterClockwiseOnCompleteCB));

            sequence.Append(
                    _pointerImage.DORotate(new Vector3(0f, 0f, _animData.PointerClockwiseRotation), _animData.PointerRotateClockwiseTime, RotateMode.Fast));

            sequence.SetUpdate(true).SetTarget(this);

            sequence.Play();
        }

        /// <summary>
        /// Ends the reveal chain and needs a non-empty active list. It does nothing if the user has
        /// already moved the selection to another item. With several interactions the highlight is
        /// delayed, and with one it is applied at once.
        /// </summary>
        private void HighlightFirstItem()
        {
            var firstItem = _activeInteractionIconTextItemList[0];
            if (_selectedTextItem != null && _selectedTextItem != firstItem)
                return;

            if (_isHighlightEnabled)
            {
                _isHighlightingFirstItem = true;
                StartCoroutine(HighlightAfterDelay());
            }
            else
            {
                firstItem.HighlightTextNoAnim();
            }
        }

        /// <summary>
        /// Re-checks the selection after the wait, because the pointer may have entered a different
        /// item during DelayBetweenTextItems.
        /// </summary>
        private IEnumerator HighlightAfterDelay()
        {
            yield return new WaitForSeconds(_animData.DelayBetweenTextItems);

            var firstItem = _activeInteractionIconTextItemList[0];
            if (_selectedTextItem != null && _selectedTextItem != firstItem)
            {
                _isHighlightingFirstItem = false;
                yield break;
            }

            firstItem.Highlight(true, OnHighlightComplete, firstItem);
            _isHighlightingFirstItem = false;
        }

        public void OnHighlightComplete(InteractionIconTextItem item)
        {
            Debug.Log("Show icon menu complete!");
        }

        /// <summary>
        /// Runs on pointer exit and after a successful Select. It cancels every coroutine and every
        /// tween targeting this, restores scale and rotation, resets all text items, hides the
        /// container, and restores the sprite of the first active item, or of the first item when
        /// none is active. That fallback indexes the full list, so at least one item must exist.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            DOTween.Kill(this);
            
            AkSoundEngine.PostEvent(AkEventId.PLAY_INTERACTION_BACK, gameObject);

            _isHighlightingFirstItem = false;

            _selectedTextItem = null;

            _iconImage.localScale = _iconImageStartScale;
            _pointerImage.localRotation = _pointerImageStartRotation;

            foreach (var textItem in _interactionIconTextItemList)
            {
                textItem.Reset();
                _textItemContainer.gameObject.SetActive(false);
            }

            if (_activeInteractionIconTextItemList.Count > 0)
                SetInteractionType(_activeInteractionIconTextItemList[0].InteractionData.InteractionType);
            else
                SetInteractionType(_interactionIconTextItemList[0].InteractionData.InteractionType);
        }

        #region Interaction callbacks

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Reset();
        }

        #endregion

        /// <summary>
        /// Refreshes the active list and shows the root only if something is selectable. Hide below
        /// is the mirror: it hides only when nothing is selectable, so hiding one interaction while
        /// another remains usable keeps the icon visible.
        /// </summary>
        public void Show(IInteraction interaction)
        {
            RefreshActiveItems();

            if (_activeInteractionIconTextItemList.Count > 0)
            {
                if (_iconRootGO)
                {
                    _iconRootGO.SetActive(true);
                }
            }
        }

        public void Hide(IInteraction interaction)
        {
            RefreshActiveItems();

            if (_activeInteractionIconTextItemList.Count == 0)
            {
                if (_iconRootGO)
                {
                    _iconRootGO.SetActive(false);
                }
            }
        }

        #region Show item
        /// <summary>
        /// Index 0 rebuilds the active list first, because state may have changed since the tween
        /// callback was scheduled. Item 0 appears already highlighted and continues the chain at
        /// once. Later items play their own show animation and report back through
        /// OnItemShowAnimComplete.
        /// </summary>
        private void ShowItem(int nItemIndex)
        {
            if (nItemIndex == 0)
                RefreshActiveItems();

            var textItem = _activeInteractionIconTextItemList[nItemIndex];

            AkSoundEngine.PostEvent(AkEventId.PLAY_INTERACTION_CHILD_APPEAR, gameObject);
            
            if (nItemIndex == 0)
            {
                textItem.Reset();
                textItem.HighlightTextNoAnim();
                OnItemShowAnimComplete(0);
            }
            else
                textItem.Show(OnItemShowAnimComplete, nItemIndex);
        }

        /// <summary>
        /// Rebuilds the list in the order of the full list and also refreshes the icon sprite to
        /// the first selectable item. When nothing qualifies, the sprite is left unchanged.
        /// </summary>
        private void RefreshActiveItems()
        {
            _activeInteractionIconTextItemList.Clear();

            foreach (var item in _interactionIconTextItemList)
            {
                if (IsInteractionSelectable(item.InteractionData.InteractionComponent))
                {
                    _activeInteractionIconTextItemList.AddUnique(item);
                }
            }

            if (_activeInteractionIconTextItemList.Count > 0)
                SetInteractionType(_activeInteractionIconTextItemList[0].InteractionData.InteractionType);
        }

        /// <summary>
        /// Active and not running qualifies. A completed interaction qualifies only when
        /// DisableAfterUse is off. For example, a finished examine with DisableAfterUse set returns
        /// false, and the same without it returns true.
        /// </summary>
        private bool IsInteractionSelectable(Interaction interaction)
        {
            if (interaction.Active && !interaction.Running)
                return true;

            // Allow selecting completed interactions ONLY if they don't disable after use...
            if (interaction.Complete && !interaction.DisableAfterUse)
                return true;

            return false;
        }

        private IEnumerator ShowItemAfterDelay(int nItemIndex)
        {
            yield return new WaitForSeconds(_animData.DelayBetweenTextItems);

            ShowItem(nItemIndex);
        }

        /// <summary>
        /// Marks the shown item usable, then schedules the next item whose component is Active,
        /// after DelayBetweenTextItems. With active items [A active, B complete but inactive, C
        /// active], finishing A schedules C, so B is passed over in this chain. When no later item
        /// is Active, the first item is highlighted.
        /// </summary>
        public void OnItemShowAnimComplete(int nItemIndex)
        {
            _activeInteractionIconTextItemList[nItemIndex].IsEnabled = true;

            nItemIndex++;
            for (var nActiveItem = nItemIndex; nActiveItem < _activeInteractionIconTextItemList.Count; nActiveItem++)
            {
                if (_activeInteractionIconTextItemList[nActiveItem].InteractionData.InteractionComponent.Active)
                {
                    StartCoroutine(ShowItemAfterDelay(nActiveItem));
                    return;
                }
            }

            HighlightFirstItem();
        }
        #endregion
        /// <summary>
        /// Starts the clicked item's interaction directly. The HUD is notified only when OnUISelect
        /// reports that the interaction started.
        /// </summary>
        public void OnItemClick(InteractionIconTextItem item)
        {
            var interactionStarted = item.InteractionData.InteractableObject.OnUISelect(item.InteractionData.InteractionComponent);

            if (interactionStarted)
            {
                Singleton<HUD>.Instance.OnInteractionStarted(item.InteractionData.InteractionComponent.Get());
            }
        }

        /// <summary>
        /// If the first item's delayed highlight is still pending, entering that item cancels it
        /// with StopAllCoroutines and leaves the selection unchanged. StopAllCoroutines also stops
        /// any ShowItemAfterDelay still queued.
        /// </summary>
        public void OnItemEnter(InteractionIconTextItem item)
        {
            var firstItem = _activeInteractionIconTextItemList[0];
            
            AkSoundEngine.PostEvent(AkEventId.PLAY_INTERACTION_CHILD_ROLLON, gameObject);
            
            if (_isHighlightingFirstItem && item == firstItem)
            {
                _isHighlightingFirstItem = false;
                StopAllCoroutines();
                return;
            }

            // Un-highlights the previous selection before moving it, so only one item is
            // highlighted at a time.
            if (_isHighlightEnabled && _selectedTextItem != null && _selectedTextItem != item)
            {
                _selectedTextItem.Highlight(false, OnItemExitAnimComplete, firstItem);
            }

            _selectedTextItem = item;

            // With highlighting on, the sprite changes only when the highlight animation finishes,
            // in OnItemEnterAnimComplete. Otherwise it changes immediately.
            if (_isHighlightEnabled)
            {
                item.Highlight(true, OnItemEnterAnimComplete, _selectedTextItem);
            }
            else
            {
                SetInteractionType(item.InteractionData.InteractionType);
            }
        }

        public void OnItemEnterAnimComplete(InteractionIconTextItem item)
        {
            SetInteractionType(item.InteractionData.InteractionType);
        }

        public void OnItemExit(InteractionIconTextItem item)
        {
        }

        public void OnItemExitAnimComplete(InteractionIconTextItem item)
        {
        }

        /// <summary>
        /// Needs a selected text item. For Cluster GUIs a started interaction is left as is, with
        /// no select sound, HUD call or Reset. For other types the icon resets after handing off to
        /// the HUD.
        /// </summary>
        public void Select()
        {
            var interactionStarted = _interactionPointData.InteractableObject.OnUISelect(_selectedTextItem.InteractionData.InteractionComponent);

            if (interactionStarted && _interactionGuiType != InteractionGUIType.Cluster)
            {
                AkSoundEngine.PostEvent(AkEventId.PLAY_INTERACTION_CHILD_SELECT, gameObject);
                // Toggle parent off, toggle interaction on
                Singleton<HUD>.Instance.OnInteractionStarted(_selectedTextItem.InteractionData.InteractionComponent.Get());
                Reset();
            }
        }
    }
}
