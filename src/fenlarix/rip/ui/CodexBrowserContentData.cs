/*
 * Data holder for a codex entry's title, description and sprite, which
 * CodexBrowserContent.SetContent casts to and reads.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
	[System.Serializable]
	public sealed class CodexBrowserContentData : IBrowserContentData
	{
		public string Title { get => title; set => title = value; }
		public string Description { get => description; set => description = value; }
		public Sprite Image { get => image; set => image = value; }

		private string title;
		private string description;
		private Sprite image;
	}
}
