/*
 * Holds inspector links to a category items panel and a CodexMenu, with an empty click handler.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class CodexCategory : MonoBehaviour
{
	[SerializeField] private RectTransform categoryItemsPanel;
	[SerializeField] private fenlarix.rip.ui.CodexMenu codexMenu;

	public void OnClick()
	{

	}
}
