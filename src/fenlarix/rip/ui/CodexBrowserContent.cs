/*
 * Shows one codex entry's title, description and image. SetContent fills them from
 * CodexBrowserContentData and shows them, and ClearContent blanks and hides them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	public sealed class CodexBrowserContent : MonoBehaviour, IBrowserContent
	{
		[SerializeField] private Text description;
		[SerializeField] private Text title;
		[SerializeField] private Image image;

		public void SetContent(IBrowserContentData contentData)
		{
			// Null data is treated as a request to clear the view.
			if (contentData == null)
			{
				this.ClearContent();
				return;
			}

			// Non-null data of any other IBrowserContentData type makes this cast throw
			// InvalidCastException.
			CodexBrowserContentData data = (CodexBrowserContentData)contentData;
			title.text = data.Title;
			description.text = data.Description;
			image.sprite = data.Image;

			// The elements are shown only after all three are filled, because ClearContent leaves
			// them hidden.
			title.enabled = image.enabled = description.enabled = true;
		}

		public void ClearContent()
		{
			title.enabled = image.enabled = description.enabled = false;

			title.text = string.Empty;
			description.text = string.Empty;
			image.sprite = null;
		}
	}
}
