/*
 * Wraps one serialized UI Text so a task menu item can recolour, restyle and replace the string it
 * shows.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class TaskMenuItemLine : MonoBehaviour
{
	[SerializeField] private Text theText;

	private string theString;
    
	#region Properties
	public Text Text
	{
		get { return this.theText; }
	}
	#endregion

	#region Public methods
	public void SetText(string text)
	{
		this.theText.text = text;
	}
	#endregion
}
