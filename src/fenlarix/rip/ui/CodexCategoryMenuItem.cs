/*
 * Category header in the codex menu that owns a list of child entries and shows or hides them as a
 * group. Expand activates only children that are CodexMenuItem instances whose codex data is
 * unlocked. Contract hides every child. Deselect passes the deselection down to all children
 * before raising its own event. SetCurrent swaps the header sprite between its expanded and
 * collapsed forms. Sort and Destroy both walk the header and then its children. Awake creates the
 * children list, so the members that iterate it rely on Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace fenlarix.rip.ui
{
	// Wrapper for expandable items. Interfaces from the GridMenu system are used to display the items.
	public sealed class CodexCategoryMenuItem : MonoBehaviour, IExpandableMenuItem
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
		#endregion

		#region Members
		private CodexCategorySO codexCategorySo = default;
		private CodexBrowserContentData browserContentData = default;
		private Button button = default;
		private List<IExpandableMenuItem> children = default;
		private bool isExpanded = default;
		private bool isSelected = default;
		private RectTransform rootRectTransform = default;
		#endregion

		private bool isUnlocked = default;
		private GameObject cachedGameObject = default;

		private bool isEnabled = true;

		public CodexCategorySO CodexCategorySo
		{
			set
			{
				codexCategorySo = value;
			}
			get
			{
				return codexCategorySo;
			}
		}

		public void SetImage(Sprite imageSprite)
		{
			menuItemImage.sprite = imageSprite;
			// Uses UnityEngine.Object's bool conversion, so a null sprite hides the image instead
			// of drawing an empty one.
			menuItemImage.enabled = imageSprite;
		}

		public void SetCurrent(bool bCurrent)
		{
			// The expanded sprite marks the category as current. The collapsed sprite is used
			// otherwise.
			SetImage((bCurrent) ? expandedItemSprite : collapsedItemSprite);
		}

		public IBrowserContentData BrowserContentData
		{
			get
			{
				return browserContentData;
			}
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

		public ExpandableMenuItemController Controller
		{
			set;
			get;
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

		public event ExpandableMenuItemSelected OnExpandableMenuItemSelected;

		public event ExpandableMenuItemDeselected OnExpandableMenuItemDeselected;

		public void AddChild(IExpandableMenuItem child)
		{
			if (children == null)
			{
				children = new List<IExpandableMenuItem>();
			}

			children.Add(child);
		}

		public void Contract()
		{
			// With no children this returns before isExpanded changes, so a childless header keeps
			// its previous expanded state.
			if (children == null || 0 == children.Count)
			{
				return;
			}

			isExpanded = false;

			foreach (IExpandableMenuItem codexMenuItem in children)
			{
				codexMenuItem.GameObject.SetActive(false);
			}
		}

		public void Deselect()
		{
			// Children are deselected before this header's own deselected event fires.
			foreach (IExpandableMenuItem menuItemWithChildren in children)
			{
				menuItemWithChildren.Deselect();
			}

			if (OnExpandableMenuItemDeselected != null)
			{
				OnExpandableMenuItemDeselected(this);
			}
		}

		public void Expand()
		{
			if (children == null || 0 == children.Count)
			{
				return;
			}

			isExpanded = true;

			foreach (IExpandableMenuItem child in children)
			{
				// The as-cast yields null for other item types, and the Unity bool check then
				// skips them. Locked entries are also skipped, so they stay hidden even though
				// isExpanded becomes true.
				var menuItem = child as CodexMenuItem;
				if (menuItem && menuItem.CodexData.IsUnlocked)
				{
					child.GameObject.SetActive(true);
				}
			}
		}

		public void Select()
		{
			if (OnExpandableMenuItemSelected != null)
			{
				OnExpandableMenuItemSelected(this);
			}
		}

		public void SetActive()
		{
			SetImage(collapsedItemSprite);
		}

		public void SetInactive()
		{

		}

		public GameObject GameObject
		{
			get
			{
				// The GameObject is cached on first access. Unity's == null also treats a
				// destroyed object as null, so the cache refreshes if needed.
				if (cachedGameObject == null)
				{
					cachedGameObject = gameObject;
				}
				
				return cachedGameObject;
			}
		}

		public void Sort()
		{
			// The header moves to the end of its parent's sibling list, then each child follows in
			// list order. For example, header H with children A and B ends up as ... H, A, B, so
			// the entries sit directly under their header.
			rootRectTransform.SetAsLastSibling();

			foreach (IExpandableMenuItem menuItem in Children)
			{
				menuItem.GameObject.GetComponent<RectTransform>().SetAsLastSibling();
			}
		}

		public void SetText(string text)
		{
			menuItemText.text = text;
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

			// Children are destroyed first. This resolves to UnityEngine.Object.Destroy, which
			// removes the object at the end of the frame.
			Destroy(gameObject);
		}

		void Awake()
		{
			ExpandableMenuItemController.CreateController(this);

			button = GetComponent<Button>();
			rootRectTransform = GetComponent<RectTransform>();

			if (children == null)
			{
				children = new List<IExpandableMenuItem>();
			}
		}

		void Start()
		{
		}

		public void OnDestroy()
		{
		}
	}
}
