using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	// Token: 0x02000ABB RID: 2747
	[Serializable]
	public sealed class JournalIconController : MonoBehaviour
	{
		// Token: 0x0600577F RID: 22399 RVA: 0x0019E4A1 File Offset: 0x0019C6A1
		private void SetActive(bool bActive)
		{
			// Guards against repeat calls so the roll-on sound plays only on a real
			// hidden-to-shown change, not on every frame Update asks for true.
			if (_isActive != bActive)
			{
				_isActive = bActive;
				if (_isActive)
				{
					AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_ROLL_ON, base.gameObject);
				}
				base.gameObject.SetActive(_isActive);
			}
		}

		// Token: 0x17001024 RID: 4132
		// (set) Token: 0x06005780 RID: 22400 RVA: 0x0019E4CD File Offset: 0x0019C6CD
		public GameObject Target
		{
			set
			{
				this._target = value;
			}
		}

		// Token: 0x17001026 RID: 4134
		// (get) Token: 0x06005783 RID: 22403 RVA: 0x0019E56D File Offset: 0x0019C76D
		public UIFollowWorldSpaceTransform UiFollowWorldSpaceTransform
		{
			get
			{
				return this._uiFollowWorldSpaceTransform;
			}
		}

		// Token: 0x06005784 RID: 22404 RVA: 0x0019E577 File Offset: 0x0019C777
		private void Awake()
		{
			// Seeds the cached flag from the object's real state so the first SetActive call
			// compares against what is actually shown.
			this._isActive = base.gameObject.activeSelf;
			if (UiFollowWorldSpaceTransform == null)
			{
				// Looks in inactive children too (the true argument), and adds a follower only
				// when none exists anywhere below.
				this._uiFollowWorldSpaceTransform = base.GetComponentInChildren<UIFollowWorldSpaceTransform>(true);
				if (UiFollowWorldSpaceTransform == null)
				{
					this._uiFollowWorldSpaceTransform = base.gameObject.AddComponent<UIFollowWorldSpaceTransform>();
				}
			}
		}

		// Token: 0x06005785 RID: 22405 RVA: 0x0019E5B5 File Offset: 0x0019C7B5
		private void Update()
		{
			// Update re-asserts visibility every frame: the icon shows only while at least one
			// section is hovered and the interaction is not hidden.
			if (this._hidden || this._hoverFlag == 0)
			{
				this.SetActive(false);
				return;
			}
			this.SetActive(true);
		}

		// Token: 0x06005786 RID: 22406 RVA: 0x0019E5D4 File Offset: 0x0019C7D4
		public void Initialise(Sprite sprite, GameObject target, Canvas canvas, Camera camera)
		{
			this._isActive = base.gameObject.activeSelf;
			if (UiFollowWorldSpaceTransform == null)
			{
				this._uiFollowWorldSpaceTransform = base.gameObject.AddComponent<UIFollowWorldSpaceTransform>();
			}
			this._hoverFlag = 0;
			this._target = target;
			// Adds a new Image on every call, so Initialise is meant to run once per icon object.
			Image image = base.gameObject.AddComponent<Image>();
			image.sprite = sprite;
			this._iconTransform = base.transform;
			this.SetActive(false);
			// Runs after SetActive(false), so the follower is set up while the icon starts hidden.
			UiFollowWorldSpaceTransform.Initialise(canvas, camera, target);
		}

		// Token: 0x06005787 RID: 22407 RVA: 0x0019E650 File Offset: 0x0019C850
		public void SetupForPage(IInteraction interaction)
		{
			// Clears hover bits from the previous page so a section left hovered there cannot keep
			// the icon lit.
			this._hoverFlag = 0;
			this.SetActive(false);
			// Unsubscribes from the previous interaction first; without this, old pages would keep
			// toggling _hidden for this icon.
			if (this._interaction != null)
			{
				this._interaction.OnInteractionStarted -= this.OnInteractionStarted;
				this._interaction.OnInteractionEnded -= this.OnInteractionEnded;
				this._interaction.Wrapper.OnInteractionBecameActive -= this.OnInteractionBecameActive;
				this._interaction.Wrapper.OnInteractionBecameInactive -= this.OnInterationBecameInactive;
			}
			this._interaction = interaction;
			interaction.OnInteractionStarted += this.OnInteractionStarted;
			interaction.OnInteractionEnded += this.OnInteractionEnded;
			this._interaction.Wrapper.OnInteractionBecameActive += this.OnInteractionBecameActive;
			this._interaction.Wrapper.OnInteractionBecameInactive += this.OnInterationBecameInactive;
			// Starts hidden when the new interaction's wrapper is inactive; the BecameActive event
			// clears this later.
			this._hidden = !this._interaction.Wrapper.Active;
		}

		// Token: 0x06005788 RID: 22408 RVA: 0x0019E76E File Offset: 0x0019C96E
		public void OnInteractionStarted(IInteraction interaction)
		{
			this._hidden = true;
		}

		// Token: 0x06005789 RID: 22409 RVA: 0x0019E777 File Offset: 0x0019C977
		public void OnInteractionEnded(IInteraction interaction)
		{
			this._hidden = !interaction.Wrapper.Active;
		}

		// Token: 0x0600578A RID: 22410 RVA: 0x0019E78D File Offset: 0x0019C98D
		public void OnInteractionBecameActive(IInteraction interaction)
		{
			this._hidden = false;
		}

		// Token: 0x0600578B RID: 22411 RVA: 0x0019E796 File Offset: 0x0019C996
		public void OnInterationBecameInactive(IInteraction interaction)
		{
			this._hidden = true;
		}

		// Token: 0x0600578C RID: 22412 RVA: 0x0019E79F File Offset: 0x0019C99F
		public void OnMouseOver(PageSection pageSection)
		{
			// Hover state is a bitmask of PageSection values, so several sections can share one
			// icon; e.g. flags 1 and 4 give 5, and leaving section 1 leaves 4, which keeps it
			// shown.
			this._hoverFlag |= (byte)pageSection;
			if (this._hidden)
			{
				return;
			}
			if (this._hoverFlag != 0)
			{
				this.SetActive(true);
			}
		}

		// Token: 0x0600578D RID: 22413 RVA: 0x0019E7C2 File Offset: 0x0019C9C2
		public void OnMouseExit(PageSection pageSection)
		{
			// An inactive object cannot start coroutines, so the section's bit is cleared at once
			// instead.
			if (!base.gameObject.activeSelf)
			{
				this._hoverFlag &= (byte)~(int)pageSection;
				return;
			}
			base.StartCoroutine(this.HideIconNextFrame(pageSection));
		}

		// Token: 0x0600578E RID: 22414 RVA: 0x0019E7DF File Offset: 0x0019C9DF
		private IEnumerator HideIconNextFrame(PageSection pageSection)
		{
			// Waits to the end of the frame so that moving straight from one section into another
			// sets the new bit before this one is cleared, avoiding a one-frame flicker.
			yield return new WaitForEndOfFrame();
			this._hoverFlag &= (byte)~(int)pageSection;
			if (this._hoverFlag == 0)
			{
				this.SetActive(false);
			}
			yield break;
		}

		// Token: 0x0600578F RID: 22415 RVA: 0x0019E7EE File Offset: 0x0019C9EE
		public void Hide()
		{
			this._hoverFlag = 0;
			this.SetActive(false);
		}

		// Token: 0x04004E52 RID: 20050
		private Transform _iconTransform;

		// Token: 0x04004E53 RID: 20051
		private GameObject _target;

		// Token: 0x04004E54 RID: 20052
		private byte _hoverFlag;

		// Token: 0x04004E55 RID: 20053
		private bool _hidden;

		// Token: 0x04004E56 RID: 20054
		private bool _isActive;

		// Token: 0x04004E57 RID: 20055
		private UIFollowWorldSpaceTransform _uiFollowWorldSpaceTransform;

		// Token: 0x04004E58 RID: 20056
		private IInteraction _interaction;
	}
}
