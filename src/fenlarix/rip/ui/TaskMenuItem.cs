/*
 * Presents one task entry in an expandable menu. It wraps a task description over several line
 * Text objects, tints them for selection, shows a marker image while the task is new, and shows or
 * hides child entries on expand and contract. Word wrapping measures candidate lines on a hidden
 * dummy Text against the width of the first line. Selection raises the menu's selected and
 * deselected events plus a task callback, and completion swaps a stored completed description into
 * the browser content data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
public sealed class TaskMenuItem : MonoBehaviour, IExpandableMenuItem
{
	// Inspector variables
	[SerializeField] private Image menuItemImage;
	[SerializeField] private Sprite newItemSprite;
	[SerializeField] [Range(0f, 1f)] private float selectedImageAlpha;
	[SerializeField] [Range(0f, 1f)] private float deselectedImageAlpha;
	[SerializeField] [Range(0f, 1f)] private float selectedTextAlpha;
	[SerializeField] [Range(0f, 1f)] private float deselectedTextAlpha;
	[SerializeField] FontStyle enabledFontStye = FontStyle.Normal;
	[SerializeField] FontStyle disabledFontStyle = FontStyle.Italic;
	/// <summary>
	/// Overwritten in Awake with every TaskMenuItemLine among the children, inactive ones included;
	/// their order sets the order in which lines are filled.
	/// </summary>
	[SerializeField] TaskMenuItemLine[] lines;
	/// <summary>
	/// Measuring Text: candidate lines are written here to read their preferred width, and it is
	/// shown only while SetText runs.
	/// </summary>
	[SerializeField] Text dummyText;
	/// <summary>
	/// Wrap width; ClearLines replaces the inspector value with the rect width of the first line
	/// before each wrap.
	/// </summary>
	[SerializeField] private float _minWidth;
	private bool isEnabled = true;
	
	// Private variables
	private Button button;
	private RectTransform rootRectTransform;
	private List<IExpandableMenuItem> children;
	private Color selectedTextColor;
	private Color deselectedTextColor;
	// ReSharper disable once NotAccessedField.Local
	private Color selectedImageColor;
	// ReSharper disable once NotAccessedField.Local
	private Color deselectedImageColor;
	private bool isNewItem;
	private GameObject cachedGameObject;

	private bool isUnlocked;
	private bool isExpanded;
	private bool isSelected;
	private IBrowserContentData browserContentData;
	private string completedDescription;
    
	#region Properties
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
	#endregion

	#region Unity methods
	/// <summary>
	/// Needs at least one line and a menu item image, because both colours are taken from them.
	/// Selected and deselected colours keep the RGB of the first line or of the image and change
	/// only alpha; for example, white text with selectedTextAlpha 0.8 gives (1, 1, 1, 0.8).
	/// </summary>
	private void Awake()
	{
		lines = GetComponentsInChildren<TaskMenuItemLine>(true);
		ExpandableMenuItemController.CreateController(this);
		button = GetComponentInChildren<Button>(true);
		rootRectTransform = GetComponent<RectTransform>();
		SetImage(newItemSprite);
		selectedTextColor = new Color(lines[0].Text.color.r, lines[0].Text.color.g, lines[0].Text.color.b, selectedTextAlpha);
		deselectedTextColor = new Color(lines[0].Text.color.r, lines[0].Text.color.g, lines[0].Text.color.b, deselectedTextAlpha);
		selectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, selectedImageAlpha);
		deselectedImageColor = new Color(menuItemImage.color.r, menuItemImage.color.g, menuItemImage.color.b, deselectedImageAlpha);
		// Default content object; OnTaskComplete casts back to this type, so any replacement
		// assigned through BrowserContentData must be of the same type.
		browserContentData = new ObjectivesBrowserContentData();
		
		if (children == null)
		{
			children = new List<IExpandableMenuItem>();
		}
	}

	/// <summary>
	/// Starts deselected with children hidden; Contract does nothing while there are no children
	/// yet.
	/// </summary>
	private void Start()
	{
		isExpanded = false;
		SetTextColour(deselectedTextColor);
		Contract();
	}

	#endregion

	private void SetTextColour(Color c)
	{
		foreach (TaskMenuItemLine line in lines)
		{
			line.Text.color = c;	
		}
	}
	
	private void SetTextFontStyle(FontStyle fontStyle)
	{
		foreach (TaskMenuItemLine line in lines)
		{
			line.Text.fontStyle = fontStyle;
		}
	}
	
	#region IExpandableMenuItem implementation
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
		get
		{
			return browserContentData;
		}

		set
		{
			browserContentData = value;
		}
	}
	
	public bool IsEnabled
	{
		get { return isEnabled; }
		set { isEnabled = value; }
	}
	
	public bool IsUnlocked
	{
		get
		{
			return isUnlocked;
		}
		set
		{
			this.isUnlocked = value;
		}
	}

	public bool IsExpanded
	{
		get
		{
			return this.isExpanded;
		}
	}

	public bool IsSelected
	{
		get
		{
			return this.isSelected;
		}
	}

	public bool IsExpandable
	{
		get
		{
			return this.children != null && this.children.Count > 0;
		}
	}

	/// <summary>
	/// Returns a copy, so callers iterating it, such as Destroy, are not affected by later AddChild
	/// calls.
	/// </summary>
	public IExpandableMenuItem[] Children
	{
		get
		{
			return children.ToArray();
		}
	}
	#endregion

	#region Public delegates
	public delegate void OnTaskSelected();
	#endregion

	#region Events
	public event ExpandableMenuItemSelected OnExpandableMenuItemSelected;
	public event ExpandableMenuItemDeselected OnExpandableMenuItemDeselected;
	public event OnTaskSelected OnTaskSelectedCallback;
	#endregion

	#region Public methods
	public void AddChild(IExpandableMenuItem child)
	{
		if (this.children == null)
		{
			this.children = new List<IExpandableMenuItem>();
		}
		
		this.children.Add(child);
	}

	/// <summary>
	/// Changes only the font style of the lines; the IsEnabled flag is separate and not touched
	/// here.
	/// </summary>
	public void SetActive()
	{
		SetTextFontStyle(enabledFontStye);
	}

	public void SetInactive()
	{
		SetTextFontStyle(disabledFontStyle);
	}

	/// <summary>
	/// With no children this returns before setting the flag, so IsExpanded stays false for leaf
	/// items.
	/// </summary>
	public void Expand()
	{
		if (this.children == null || this.children.Count == 0)
		{
			return;
		}
		
		this.isExpanded = true;
		
		foreach (IExpandableMenuItem child in this.children)
		{
			child.GameObject.SetActive(true);
		}
	}

	public void Contract()
	{
		if (this.children == null || this.children.Count == 0)
		{
			return;
		}
		
		this.isExpanded = false;
		
		foreach (IExpandableMenuItem child in this.children)
		{
			child.GameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the menu selection event before the task callback; Deselect raises only the menu
	/// event.
	/// </summary>
	public void Select()
	{
		SetTextColour(this.selectedTextColor);
		this.isSelected = true;
		if (this.OnExpandableMenuItemSelected != null)
		{
			this.OnExpandableMenuItemSelected(this);
		}

		
		if (this.OnTaskSelectedCallback != null)
		{
			this.OnTaskSelectedCallback();
		}
	}

	public void Deselect()
	{
		SetTextColour(this.deselectedTextColor);
		this.isSelected = false;
		if (this.OnExpandableMenuItemDeselected != null)
		{
			this.OnExpandableMenuItemDeselected(this);
		}
	}

	public void SetImage(Sprite imageSprite)
	{
		if (this.menuItemImage != null)
		{
			this.menuItemImage.sprite = imageSprite;
			// Unity's implicit bool conversion on the sprite disables the image when the sprite is
			// null.
			this.menuItemImage.enabled = imageSprite;
		}
	}
	
	/// <summary>
	/// Splits on single spaces and fills the line objects in order, one measured line each. Lines
	/// beyond the available objects are dropped after a log message, and the dummy text is hidden
	/// on both exits.
	/// </summary>
	public void SetText(string textString)
	{
		dummyText.gameObject.SetActive(true);
		ClearLines();
		
		List<string> words = new List<string>(textString.Split(' '));
		
		int nLineIndex = 0;
		string _line;
		while (GetNextLine(words, out _line))
		{
			if (nLineIndex + 1 > lines.Length)
			{
				Debug.Log("WARNING: Ran out of subtitle lines!");
				dummyText.gameObject.SetActive(false);
				
				return;
			}
			
			TaskMenuItemLine taskLine = lines[nLineIndex];
			taskLine.SetText(_line);
			taskLine.gameObject.SetActive(true);
			
			nLineIndex++;
		}

		dummyText.gameObject.SetActive(false);
	}


	public void Destroy()
	{
		foreach (IExpandableMenuItem child in this.Children)
		{
			child.Destroy();
		}
		
		UnityEngine.Object.Destroy(gameObject);
	}

	public void SetCompletedDescription(string completedDescription)
	{
		this.completedDescription = completedDescription;
	}
	#endregion

	// Just clear out the task lines - but keep the dummyText
	private void ClearLines()
	{
		// Forcing the canvases to update makes the rect width read next reflect the current
		// layout.
		Canvas.ForceUpdateCanvases();
		// The wrap width is taken from the first line's rect width, so it does not depend on the
		// text shown there beforehand.
		_minWidth = lines[0].Text.rectTransform.rect.width;

		foreach (TaskMenuItemLine line in this.lines)
		{
			line.SetText(string.Empty);
			line.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Removes from words exactly the words placed on the returned line. The first word is always
	/// taken, so a single word wider than the wrap width still gets its own line and the caller's
	/// loop always makes progress. Example with a wrap width of 100: if 'Find' measures 40, 'Find
	/// the' 80 and 'Find the key' 120, the line is 'Find the' and 'key' stays for the next call.
	/// </summary>
	private bool GetNextLine(List<string> words, out string theString_OUT)
	{
		theString_OUT = string.Empty;

		if (words.Count == 0)
		{
			return false;
		}

		// Place first word on dummy text object
		List<string> wordsToDisplay = new List<string>(words.GetRange(0, 1));
		words.RemoveAt(0);
		
		this.dummyText.text = GetStringFromWords(wordsToDisplay.ToArray());

		Canvas.ForceUpdateCanvases();
		// Updating the canvases before each measurement makes the preferred width reflect the text
		// just assigned.
		float lineWidth = UnityEngine.UI.LayoutUtility.GetPreferredWidth(dummyText.rectTransform);

		// Keep adding words to dummy text object until they wrap!
		while (words.Count > 0 && lineWidth < _minWidth)
		{
			wordsToDisplay.Add(words[0]);
			this.dummyText.text = GetStringFromWords(wordsToDisplay.ToArray());
			
			Canvas.ForceUpdateCanvases();
			lineWidth = UnityEngine.UI.LayoutUtility.GetPreferredWidth(dummyText.rectTransform);
			if (lineWidth < _minWidth)
			{
				// still fits - remove from words
				words.RemoveAt(0);
			}
			else
			{
				// The word that overflowed is dropped from the display but left in words;
				// lineWidth stays at or above the limit, so the loop ends.
				wordsToDisplay.RemoveAt(wordsToDisplay.Count - 1);
				this.dummyText.text = GetStringFromWords(wordsToDisplay.ToArray());
			}
		}

		theString_OUT = dummyText.text;
		dummyText.text = string.Empty;

		return true;
	}
	
	/// <summary>
	/// Joins the words with single spaces, then trims spaces and newlines from both ends of the
	/// result.
	/// </summary>
	private string GetStringFromWords(string[] words)
	{
		string _stringToReturn = string.Empty;
		
		foreach (string _word in words)
		{
			_stringToReturn += _word + " ";
		}
		
		// Trim the last space out
		_stringToReturn = _stringToReturn.Trim(' ', '\n');

		return _stringToReturn;
	}

	/// <summary>
	/// The marker image shows only while the item is new; passing false clears it with a null
	/// sprite.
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
	
	/// <summary>
	/// Throws InvalidCastException if BrowserContentData holds another type. The description stored
	/// through SetCompletedDescription replaces the current one, and it is null if that method was
	/// never called.
	/// </summary>
	public void OnTaskComplete(IInteraction interaction)
	{
		((ObjectivesBrowserContentData) browserContentData).Description = completedDescription;
		this.SetNewItem(false);
	}

	/// <summary>
	/// Re-wraps the description on every call; completion clears the new marker, while an
	/// incomplete state leaves the marker as it was.
	/// </summary>
	public void UpdateTaskCompletionState(bool bComplete, string taskDescription)
	{
		this.SetText(taskDescription);

		if (bComplete)
		{
			this.SetNewItem(false);
		}
	}
	
	public void Unlock()
	{
		this.isUnlocked = true;
	}
	
	public void Lock()
	{
		this.isUnlocked = false;
	}
}
}
