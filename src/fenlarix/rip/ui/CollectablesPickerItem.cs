/*
 * Drives one collectable entry in a scrolling picker. Initialise must run first: it checks the
 * controller type, gives the item its own sorting Canvas, centres and sizes it, and subscribes to
 * the scroll rect's start, update and complete events. Each update turns scroll progress into a
 * phase using the thresholds in the item data. The selected item's icon eases from 1 to 1.2 in
 * FADE_IN and is drawn above others. An icon that ended scaled up eases back to 1 in FADE_OUT.
 * Completion snaps the selected icon to 1.2. Select only swaps the ring sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace fenlarix.rip.ui
{
  [RequireComponent(typeof(Picker.PickerItem))]
  public sealed class CollectablesPickerItem : MonoBehaviour, IPickerItem
  {
    [SerializeField]
    private Sprite itemSelectedRingSprite;
    [SerializeField]
    private Sprite itemDeselectedRingSprite;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Image itemSelectionImage;

    private Color imageColour;
    private Color textColour;

    //references
    private CollectablesPickerItemData collectablesPickerItemData;
    private RectTransform rect;
    /// <summary>
    /// True once the icon has reached the 1.2 scale; only then does FADE_OUT shrink it, and OUT
    /// clears it.
    /// </summary>
    private bool isScaledUp = false;
    private CollectablesPickerController collectablesPickerController;
    private Canvas canvas;
    private CollectableItemDataSO collectableItemData;
    private Sprite iconSprite;
    private Sprite lockedIconSprite;
    /// <summary>
    /// Only IN, FADE_OUT, OUT and FADE_IN are ever assigned here. NONE is only the starting value,
    /// and MAX is never set.
    /// </summary>
    private enum AnimPhase
    {
      IN = 0,
      FADE_OUT,
      OUT,
      FADE_IN,
      MAX,
      NONE,
    }
    private AnimPhase animPhase = AnimPhase.NONE;
    private Picker.PickerItem pickerItem;
    IPickerItem iPickerItem;
    private bool isSelected = false;

    public IPickerItemController PickerItemController
    {
      get { return collectablesPickerController; }
    }

    public void SetIconSprite(Sprite sprite)
    {
      iconSprite = sprite;
    }

    public void SetLockedItemSprite(Sprite sprite)
    {
      lockedIconSprite = sprite;
    }

    /// <summary>
    /// Write-only. It picks between the two sprites stored by SetIconSprite and
    /// SetLockedItemSprite, so an unset one leaves the image with a null sprite.
    /// </summary>
    public bool Unlocked
    {
      set {
        if(value)
        {
          itemImage.sprite = iconSprite;
        }
        else
        {
          itemImage.sprite = lockedIconSprite;
        }
      }
    }

    /// <summary>
    /// Casts this instance to the interface so the explicitly implemented handlers can be called
    /// and subscribed by name.
    /// </summary>
    private IPickerItem IPickerItem
    {
      get {
        if(iPickerItem == null)
        {
          iPickerItem = this;
        }
        return iPickerItem;
      }
    }

    public CollectableItemDataSO CollectableItemData
    {
      get { return collectableItemData; }
      set { collectableItemData = value; }
    }

    public Picker.PickerItem PickerItem {
      get {
        return pickerItem;
      }
    }

    private void Awake()
    {
      // Searches this object and its children, including inactive ones.
      pickerItem = GetComponentInChildren<Picker.PickerItem>(true);
    }

    /// <summary>
    /// Caches the controller, canvas, rect and item data that the scroll handlers read. A
    /// controller of any other type logs an error and returns before anything is subscribed.
    /// </summary>
    public void Initialise(IPickerItemController iPickerItemController, IPickerItemData iPickerItemData,
        Picker.PickerScrollRect pickerScrollRect)
    {
      collectablesPickerController = iPickerItemController as CollectablesPickerController;
      if(collectablesPickerController == null)
      {
        Debug.LogError("No CollectablesPickerController component found - check setup!");
        return;
      }

      // The item's own Canvas copies the parent canvas's render mode and overrides sorting at
      // order 1, so one item can be raised to 2 while it grows.
      canvas = GetComponent<Canvas>();
      canvas.renderMode = GetComponentInParent<Canvas>().renderMode;
      canvas.overrideSorting = true;
      canvas.sortingOrder = 1;
      rect = GetComponent<RectTransform>();
      rect.anchorMin = new Vector2(0.5f, 0.5f);
      rect.anchorMax = new Vector2(0.5f, 0.5f);
      // Sized in texture pixels from the selection ring, e.g. a 128x128 texture gives a 128x128
      // rect centred on its parent.
      rect.sizeDelta = new Vector2(itemSelectionImage.sprite.texture.width, itemSelectionImage.sprite.texture.height);
      rect.anchoredPosition = Vector2.zero;

      // set up image component
      RectTransform rectImage = itemImage.rectTransform;
      // A zero sizeDelta leaves the icon exactly the size of its anchor area. Scale 1 is the
      // baseline that both eases use.
      rectImage.sizeDelta = Vector2.zero;
      rectImage.localScale = Vector3.one;

      pickerScrollRect.onScrollUpdate += IPickerItem.OnScrollUpdate;
      pickerScrollRect.onScrollToStart += IPickerItem.OnScrollStart;
      // A wrapper is used because this event passes the scroll rect, which OnScrollComplete does
      // not take.
      pickerScrollRect.onScrollToComplete += OnScrollCompleteCallback;

      collectablesPickerItemData = iPickerItemData as CollectablesPickerItemData;
      if(null == collectablesPickerItemData)
      {
        Debug.Log("Wrong item data type found, check setup!");
        return;
      }

      imageColour = itemImage.color;
      // Applies the completed state once at setup, so the phase starts at IN and an already
      // selected item starts at 1.2.
      IPickerItem.OnScrollComplete();
    }

    void IPickerItem.OnScrollUpdate(float fPercentage)
    {
      // Progress is reclassified before animating, so the switch always sees the phase for this
      // percentage.
      UpdateAnimPhase(fPercentage);
      switch(animPhase)
      {
        case AnimPhase.FADE_OUT:
          if(isScaledUp)
          {
            // The eased input runs from 0 at animOutStartPercentage to 1 at animOutEndPercentage.
            // With values 0.2 and 0.4, progress 0.3 gives (0.3-0.2)/0.2 = 0.5, partway from 1.2
            // down to 1.
            float fValue = DOVirtual.EasedValue(
                1.2f, 1f,
                (fPercentage - collectablesPickerItemData.animOutStartPercentage)/collectablesPickerItemData.AnimOutDuration,
                collectablesPickerItemData.animOutEaseType);
            itemImage.rectTransform.localScale = new Vector2(fValue, fValue);
          }
          break;
        case AnimPhase.OUT:
          // Past the out window the shrink counts as finished, so later FADE_OUT updates leave the
          // scale alone until the icon is scaled up again.
          isScaledUp = false;
          break;
        case AnimPhase.FADE_IN:
          if(isSelected)
          {
            // With animInStartPercentage 0.6 and animInEndPercentage 0.8, progress 0.7 gives
            // (0.7-0.6)/0.2 = 0.5, partway from 1 to 1.2 on animInEaseType.
            float fValue = DOVirtual.EasedValue(
                1f, 1.2f,
                (fPercentage - collectablesPickerItemData.animInStartPercentage)/collectablesPickerItemData.AnimInDuration,
                collectablesPickerItemData.animInEaseType);
            itemImage.rectTransform.localScale = new Vector2(fValue, fValue);
          }
          break;
        case AnimPhase.IN:
          if(isSelected)
          {
            // Scale is not set here; it only marks the icon as grown for the next FADE_OUT.
            isScaledUp = true;
          }
          break;
      }
    }

    public void OnScrollStart()
    {
      // The phase is only a starting guess; the next update reclassifies it from progress.
      animPhase = AnimPhase.FADE_OUT;
    }

    private void OnScrollCompleteCallback(Picker.PickerScrollRect pickerScrollRect)
    {
      IPickerItem.OnScrollComplete();
    }

    void IPickerItem.OnScrollComplete()
    {
      // Snaps the selected icon to exactly 1.2 wherever the ease stopped. An unselected icon keeps
      // its current scale.
      if(isSelected)
      {
        isScaledUp = true;
        itemImage.rectTransform.localScale = new Vector2(1.2f, 1.2f);
      }
      animPhase = AnimPhase.IN;
    }

    /// <summary>
    /// The bands are tested as out-start, out-end, in-start, in-end, so they only make sense when
    /// the four values ascend. Progress at or past animInEndPercentage still counts as FADE_IN,
    /// where the eased input goes above 1.
    /// </summary>
    private void UpdateAnimPhase(float fPercentage)
    {
      if(fPercentage < collectablesPickerItemData.animOutStartPercentage)
      {
        animPhase = AnimPhase.IN;
      }
      else if(fPercentage < collectablesPickerItemData.animOutEndPercentage)
      {
        animPhase = AnimPhase.FADE_OUT;
      }
      else if(fPercentage < collectablesPickerItemData.animInStartPercentage)
      {
        // The sorting order drops back to 1 only on the first update that enters OUT, and only for
        // an icon that had scaled up.
        if(isScaledUp && animPhase != AnimPhase.OUT)
        {
          canvas.sortingOrder = 1;
        }
        animPhase = AnimPhase.OUT;
      }
      else if(fPercentage < collectablesPickerItemData.animInEndPercentage)
      {
        // The selected item is raised to order 2 when it enters the in window, so its growing icon
        // draws over items sorted at 1.
        if(isSelected && animPhase != AnimPhase.FADE_IN)
        {
          canvas.sortingOrder = 2;
        }
        animPhase = AnimPhase.FADE_IN;
      }
      else
      {
        animPhase = AnimPhase.FADE_IN;
      }
    }

    public void OnPickerItemSelectedCallback(Picker.PickerItem item)
    {
      // Passes the picked item on to the controller cached in Initialise.
      collectablesPickerController.OnItemSelected(item);
    }

    public void Select(bool bSelect)
    {
      // Changes only the stored flag and the ring sprite. Scale follows on the next scroll update
      // or completion.
      isSelected = bSelect;

      if(isSelected)
      {
        itemSelectionImage.sprite = itemSelectedRingSprite;
      }
      else
      {
        itemSelectionImage.sprite = itemDeselectedRingSprite;
      }
    }

    public void OnSelected() {
      // Sends this item's collectable data to the HUD singleton.
      Singleton<HUD>.Instance.SetCollectableItem(collectableItemData);
    }
  }
}
