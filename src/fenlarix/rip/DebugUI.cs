/*
 * Gathers debug sections into one text panel. Each DebugControl adds its handler through
 * AddDebugInfo while enabled, and every LateUpdate the chain runs on one shared string whose
 * result replaces the info text. Start disables every child DebugControl, inactive ones included,
 * so no section reports until one is enabled again. The background image shows only while some
 * handler is registered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace fenlarix.rip
{
	public sealed partial class DebugUI : MonoBehaviour
	{
		/// <summary>
		/// The ref string lets every handler in the multicast chain append to the same text.
		/// </summary>
		public delegate string DebugInfoEventHandler(ref string txt);

		[SerializeField] private Text DebugText;
		[SerializeField] private Text DebugInfoText;
		[SerializeField] private Image image;
		[SerializeField] private RectTransform rectTransform;

		private List<DebugControl> debugControls = new List<DebugControl>();

		private int debugControlIndex = -1;
		private int startLine = 0;
		private DebugInfoEventHandler debugInfo;

		public DebugInfoEventHandler AddDebugInfo { set
			{
				debugInfo += value;
				if (!image) image = GetComponent<Image>();
				if (image) image.enabled = true;
			} }
		public DebugInfoEventHandler RemoveDebugInfo { set
			{
				debugInfo -= value;
				// Removing the last handler leaves the chain null, which hides the image.
				if (image) image.enabled = null != debugInfo;
			} }

		private void DisplaySystemInfo()
		{
			if(SystemInfo.supportsImageEffects)
			{
				var s = "> System supports image effects";
				DebugText.text = s + "\n";
				Debug.Log(s);
			}
			else
			{
				var s = "> System does not support image effects :(";
				DebugText.text = s + "\n";
				Debug.Log(s);
			}
		}

		// Start is called before the first frame update
		private void Start()
		{
			DisplaySystemInfo();

			if(!rectTransform)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			if(!image)
			{
				image = GetComponent<Image>();
			}
			if(image)
			{
				image.enabled = false;
			}

			debugControls = new List<DebugControl>(GetComponentsInChildren<DebugControl>(true));
			debugControlIndex = -1;
			foreach(var n in debugControls)
			{
				// Disabling runs each control's OnDisable, which undoes any registration made in
				// its OnEnable.
				n.enabled = false;
			}
		}

		private void LateUpdate()
		{
			CheckSelection();
			OnUpdateDebugInfo();
		}

		private void CheckSelection()
		{
		}

		/// <summary>
		/// Every registered section appends its text in turn; the result replaces the info text.
		/// </summary>
		private void OnUpdateDebugInfo()
		{
			string txt = string.Empty;
			// With no handlers, txt stays empty and the info text is cleared.
			debugInfo?.Invoke(ref txt);
			if (DebugInfoText) DebugInfoText.text = txt;
		}
	}
}
