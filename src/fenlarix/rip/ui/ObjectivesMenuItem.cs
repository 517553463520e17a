/*
 * Represents one entry in an expandable objectives menu tree. It holds child entries, shows or
 * hides them on expand and contract, and switches text and image colour, font style and sprite for
 * selection, activity and current state. Colours are fixed once in Awake, so the serialized Text
 * and Image must be set before then. Parents pass deselect, destroy and sibling ordering down to
 * their children recursively, and selection changes are announced through the two events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    // This behaviour should be on the objective item root transform
    public sealed class ObjectivesMenuItem : MonoBehaviour,
        IExpandableMenuItem
    {
        [SerializeField] Text menuItemText = null;
        [SerializeField] Image menuItemImage = null;
        [SerializeField] Sprite collapsedItemSprite = null;
        [SerializeField] Sprite expandedItemSprite = null;
        /// <summary>
        /// Alpha values in 0..1 that replace only the alpha of the Text and Image colours read in
        /// Awake; the RGB stays as authored.
        /// </summary>
        [SerializeField, Range(0, 1)] float selectedImageAlpha;
        [SerializeField, Range(0, 1)] float deselectedImageAlpha;
        [SerializeField, Range(0, 1)] float selectedTextAlpha;
        [SerializeField, Range(0, 1)] float deselectedTextAlpha;
        [SerializeField] FontStyle enabledFontStyle = FontStyle.Normal;
        [SerializeField] FontStyle disabledFontStyle = FontStyle.Italic;

        Button button = null;
        RectTransform rootRectTransform = null;
        [SerializeField] RectTransform contentTransform = null;
        /// <summary>
        /// Created by AddChild or by Awake, whichever runs first, so it is non-null after either
        /// has run.
        /// </summary>
        List<IExpandableMenuItem> children = null;
        Color selectedTextColor;
        Color deselectedTextColor;
        Color selectedImageColor;
        Color deselectedImageColor;
        bool isNewItem = false;
        bool isCurrentItem = false;
        GameObject cachedGameObject = null;

        public GameObject GameObject
        {
            get
            {
                if (cachedGameObject == null)
                {
                    cachedGameObject = gameObject;
                }

                return cachedGameObject;
            }
        }

        public ExpandableMenuItemController Controller { get; set; }

        public Button Button
        {
            get { return button; }
        }

        public RectTransform RootRectTransform
        {
            get { return rootRectTransform; }
        }

        public IBrowserContentData BrowserContentData
        {
            get { return browserContentData; }
        }

        /// <summary>
        /// Stored flags only; IsUnlocked is read by a parent's Expand to decide which children to
        /// show.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                return isUnlocked;
            }
            set
            {
                isUnlocked = value;
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
        }

        public bool IsExpandable
        {
            get
            {
                return children != null && children.Count > 0;
            }
        }

        /// <summary>
        /// Each access copies the list into a new array, so loops that read it repeatedly allocate
        /// each time.
        /// </summary>
        public IExpandableMenuItem[] Children
        {
            get { return children.ToArray(); }
        }

        public event ExpandableMenuItemSelected OnExpandableMenuItemSelected;
        public event ExpandableMenuItemDeselected OnExpandableMenuItemDeselected;

        void Awake()
        {
            ExpandableMenuItemController.CreateController(this);
            button = GetComponent<Button>();
            rootRectTransform = GetComponent<RectTransform>();
            // Each colour keeps the authored RGB and takes the configured alpha; e.g. white text
            // with selectedTextAlpha 0.5 becomes (1,1,1,0.5) when selected.
            selectedTextColor = new Color(menuItemText.color.r, menuItemText.color.g, menuItemText.color.b, selectedTextAlpha);
            deselectedTextColor = new Color(menuItemText.color.r, menuItemText.color.g, menuItemText.color.b, deselectedTextAlpha);
            selectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, selectedImageAlpha);
            deselectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, deselectedImageAlpha);
            browserContentData = new ObjectivesBrowserContentData();
            // AddChild may already have created the list, so it is only made here when still null,
            // keeping any children added earlier.
            if (children == null)
            {
                children = new List<IExpandableMenuItem>();
            }

            isExpanded = false;
            // Only the text starts in its deselected colour; the image keeps its authored colour
            // until the first Select or Deselect.
            menuItemText.color = deselectedTextColor;
        }

        void Start()
        {
        }

        public void AddChild(IExpandableMenuItem child)
        {
            if (children == null)
            {
                children = new List<IExpandableMenuItem>();
            }

            children.Add(child);
        }

        public void SetActive()
        {
            menuItemText.fontStyle = enabledFontStyle;
        }

        public void SetInactive()
        {
            menuItemText.fontStyle = disabledFontStyle;
        }

        /// <summary>
        /// With no children this returns before touching isExpanded, so a leaf never reports
        /// expanded; only unlocked children are activated.
        /// </summary>
        public void Expand()
        {
            if (children == null || children.Count == 0)
            {
                return;
            }

            isExpanded = true;
            for (int i = 0, childrenCount = children.Count; i < childrenCount; i++)
            {
                IExpandableMenuItem child = children[i];
                if (child.IsUnlocked)
                {
                    child.GameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Deactivates every child whether unlocked or not; with no children isExpanded is left as
        /// it was.
        /// </summary>
        public void Contract()
        {
            if (children == null || children.Count == 0)
            {
                return;
            }

            isExpanded = false;
            for (int i = 0, childrenCount = children.Count; i < childrenCount; i++)
            {
                IExpandableMenuItem child = children[i];
                child.GameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only this entry changes; children keep their state, unlike Deselect.
        /// </summary>
        public void Select()
        {
            isSelected = true;
            menuItemText.color = selectedTextColor;
            menuItemImage.color = selectedImageColor;

            if (OnExpandableMenuItemSelected != null)
            {
                OnExpandableMenuItemSelected(this);
            }
        }

        /// <summary>
        /// Deselects the whole subtree depth first, so each descendant raises its own Deselected
        /// event before this one does.
        /// </summary>
        public void Deselect()
        {
            isSelected = false;
            menuItemText.color = deselectedTextColor;
            menuItemImage.color = deselectedImageColor;
            for (int i = 0, childrenCount = children.Count; i < childrenCount; i++)
            {
                IExpandableMenuItem child = children[i];
                child.Deselect();
            }

            if (OnExpandableMenuItemDeselected != null)
            {
                OnExpandableMenuItemDeselected(this);
            }
        }

        /// <summary>
        /// Showing the content always resets the entry to collapsed, hiding all of its children.
        /// </summary>
        public void Enable()
        {
            contentTransform.gameObject.SetActive(true);
            Contract();
        }

        public void Disable()
        {
            contentTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity's object-to-bool conversion enables the Image only when the sprite is non-null, so
        /// SetImage(null) hides it.
        /// </summary>
        public void SetImage(Sprite imageSprite)
        {
            menuItemImage.sprite = imageSprite;
            menuItemImage.enabled = imageSprite;
        }

        public void SetText(string textString)
        {
            menuItemText.text = textString;
        }

        /// <summary>
        /// Children are destroyed first, recursively; the parameterless call resolves to
        /// Object.Destroy, which removes the GameObject after the current update loop.
        /// </summary>
        public void Destroy()
        {
            foreach (var child in Children)
            {
                child.Destroy();
            }
            Destroy(gameObject);
        }

        public void SetContent(RectTransform content)
        {
            contentTransform = content;
        }

        /// <summary>
        /// A current entry shows the expanded sprite, otherwise the collapsed one; a null sprite in
        /// either slot hides the image through SetImage.
        /// </summary>
        public void SetCurrent(bool bCurrent)
        {
            SetImage(bCurrent ? expandedItemSprite : collapsedItemSprite);
        }

        #region Object State
        ObjectiveSO objective = null;
        bool isEnabled = true;
        bool isUnlocked = false;
        bool isExpanded = false;
        bool isSelected = false;
        public ObjectiveSO ObjectiveSO
        {
            get { return objective; }
            set { objective = value; }
        }
        #endregion

        ObjectivesBrowserContentData browserContentData = null;

        /// <summary>
        /// Moving this entry to the end and then each child after it places the children directly
        /// after their parent in layout order, in list order.
        /// </summary>
        public void Sort()
        {
            rootRectTransform.SetAsLastSibling();
            var childCount = Children.Length;
            for (var i = 0; i < childCount; i++)
            {
                Children[i].GameObject.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }
    }
}
