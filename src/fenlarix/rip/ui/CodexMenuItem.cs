using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	/// <summary>
	/// Simple grid menu item that can be used with the ExpandableGridMenu.
	/// This grid menu item can contain child items which will be expanded with it.
	/// </summary>
	public sealed class CodexMenuItem : MonoBehaviour, IExpandableMenuItem
	{
		#region IExpandableMenuItem
		public bool IsExpandable
		{
			get
			{
				return (children != null && children.Count > 0);
			}
		}

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
		}

		public RectTransform RootRectTransform
		{
			get
			{
				return rootRectTransform;
			}
		}
		#endregion

		#region Components
		// UI component for the text of the grid item
		[SerializeField] private Text menuItemText = null;

		// UI component for the image if the grid item
		[SerializeField] private Image menuItemImage = null;

		[SerializeField] private Sprite collapsedItemSprite = null;
		[SerializeField] private Sprite expandedItemSprite = null;
		[SerializeField] private Sprite newItemSprite = null;

		[SerializeField, Range(0.0f, 1.0f)] private float selectedImageAlpha = 0.0f;
		[SerializeField, Range(0.0f, 1.0f)] private float deselectedImageAlpha = 0.0f;
		[SerializeField, Range(0.0f, 1.0f)] private float selectedTextAlpha = 0.0f;
		[SerializeField, Range(0.0f, 1.0f)] private float deselectedTextAlpha = 0.0f;

		[SerializeField] private FontStyle selectedFontStyle = FontStyle.Normal;
		[SerializeField] private FontStyle deselectedFontStyle = FontStyle.Italic;
		#endregion

		#region Members
		// Button this grid menu item
		private Button button = default;

		private RectTransform rootRectTransform = default;
		private RectTransform contentTransform = default;
		private List<IExpandableMenuItem> children = default;

		private Color selectedTextColor = default;
		private Color deselectedTextColor = default;
		private Color selectedImageColor = default;
		private Color deselectedImageColor = default;
		private bool isNewItem = false;
		private bool isCurrentItem = false;
		
		private GameObject cachedGameObject = default;

		private bool isUnlocked = default;
		private bool isExpanded = default;
		private bool isSelected = default;

		private CodexBrowserContentData browserContentData = default;
		#endregion

		/// <summary>
		/// Unity callback: awake
		/// </summary>
		void Awake()
		{
			// Get button this grid menu item
			ExpandableMenuItemController.CreateController(this);

			button = GetComponent<Button>();
			rootRectTransform = GetComponent<RectTransform>();

			// Colours keep the prefab's RGB and change only alpha, so tinting in the prefab
			// carries through; colours are fixed once here at Awake.
			selectedTextColor = new Color(menuItemText.color.r, menuItemText.color.g, menuItemText.color.b, selectedTextAlpha);
			deselectedTextColor = new Color(menuItemText.color.r, menuItemText.color.g, menuItemText.color.b, deselectedTextAlpha);
			selectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, selectedImageAlpha);
			deselectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, deselectedImageAlpha);

			browserContentData = new CodexBrowserContentData();

			if (children == null)
			{
				children = new List<IExpandableMenuItem>();
			}
		}

		/// <summary>
		/// Unity callback: start
		/// </summary>
		void Start()
		{
			this.isExpanded = false;
			// Starts collapsed and deselected, whatever the prefab's state.
			Contract();

			// Reset color to the deselected color.
			menuItemText.color = deselectedTextColor;
		}

		/// <summary>
		/// Adds a child expandable grid menu item.
		/// </summary>
		/// <param name="child">Child expandable grid menu item.</param>
		public void AddChild(IExpandableMenuItem child)
		{
			if (children == null)
			{
				children = new List<IExpandableMenuItem>();
			}

			children.Add(child);
		}

		/// <summary>
		/// Sets this grid menu item as active.
		/// </summary>
		public void SetActive()
		{

		}

		/// <summary>
		/// Sets this grid menu item as inactive.
		/// </summary>
		public void SetInactive()
		{
		}

		/// <summary>
		/// Expand all child expandable grid menu items.
		/// </summary>
		public void Expand()
		{
			if (children == null || 0 == children.Count)
			{
				return;
			}

			this.isExpanded = true;

			foreach (IExpandableMenuItem child in children)
			{
				child.GameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Contract all child expandable grid menu items.
		/// </summary>
		public void Contract()
		{
			if (children == null || 0 == children.Count)
			{
				return;
			}

			this.isExpanded = false;

			foreach (IExpandableMenuItem child in children)
			{
				child.GameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Select this grid menu item.
		/// </summary>
		public void Select()
		{
			menuItemText.color = selectedTextColor;

			if (this.OnExpandableMenuItemSelected != null)
			{
				this.OnExpandableMenuItemSelected(this);
			}

			// Fires after the selection event, so the read state is updated whenever the entry is
			// selected.
			if (null != OnCodexSelectedCallback)
			{
				OnCodexSelectedCallback();
			}
		}

		/// <summary>
		/// Deselect this grid menu item.
		/// </summary>
		public void Deselect()
		{
			menuItemText.color = deselectedTextColor;

			if (this.OnExpandableMenuItemDeselected != null)
			{
				this.OnExpandableMenuItemDeselected(this);
			}
		}

		/// <summary>
		/// Checks whether a font style is italic.
		/// </summary>
		/// <param name="fontStyle">Font style to check.</param>
		private bool IsFontStyleItalic(FontStyle fontStyle)
		{
			return (FontStyle.Italic == fontStyle || FontStyle.BoldAndItalic == fontStyle);
		}

		/// <summary>
		/// Sets the image of this menu item.
		/// </summary>
		/// <param name="imageSprite">Image sprite.</param>
		private void SetImage(Sprite imageSprite)
		{
			menuItemImage.sprite = imageSprite;
			// A null sprite disables the image, which is how the new marker is hidden.
			menuItemImage.enabled = imageSprite;
		}

		public void SetText(string textString)
		{
			menuItemText.text = textString;
		}

		/// <summary>
		/// Destroy the expandable grid item and its children.
		/// </summary>
		public void Destroy()
		{
			foreach (IExpandableMenuItem menuItem in Children)
			{
				menuItem.Destroy();
			}

			Destroy(gameObject);
		}

		public void SetContent(RectTransform content)
		{
			contentTransform = content;
		}

		public bool IsEnabled
		{
			set
			{
				isEnabled = value;
			}
			get
			{
				return isEnabled;
			}
		}

		private bool isEnabled = true;
		
		public void SetCurrent(bool bCurrent)
		{
		}

		/// <summary>
		/// The new marker is the item's image, so setting this replaces any other sprite on it.
		/// </summary>
		public void SetNewItem(bool bIsNew)
		{
			isNewItem = bIsNew;
			if (isNewItem)
			{
				SetImage(newItemSprite);
			}
			else
			{
				SetImage(null);
			}
		}

		public void Sort()
		{

		}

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

		public ExpandableMenuItemController Controller
		{
			set;
			get;
		}

		public Button Button
		{
			get
			{
				return button;
			}
		}

		public IExpandableMenuItem[] Children
		{
			get
			{
				return children.ToArray();
			}
		}

		public bool IsUnlocked
		{
			set
			{
				isUnlocked = value;
			}
			get
			{
				return isUnlocked;
			}
		}

		public CodexDataSO CodexData
		{
			set;
			get;
		}
		
		public IBrowserContentData BrowserContentData
		{
			get
			{
				return browserContentData;
			}
		}

		#region Events
		/// <summary>
		/// Event called when a grid menu item is selected.
		/// </summary>
		public event ExpandableMenuItemSelected OnExpandableMenuItemSelected;

		/// <summary>
		/// Event called when a grid menu item is deselected.
		/// </summary>
		public event ExpandableMenuItemDeselected OnExpandableMenuItemDeselected;

		public delegate void OnCodexSelected();
		public event OnCodexSelected OnCodexSelectedCallback;
		#endregion
	}
}
