using System;
using System.Collections.Generic;
using UnityEngine;
using fenlarix.rip.ui;

namespace fenlarix.rip
{
	// Token: 0x020009B2 RID: 2482
	[Serializable]
	[CreateAssetMenu(fileName = "JournalPageSO", menuName = "Scriptable Objects/Journal/Page", order = 2)]
	public class JournalPageSO : ScriptableObject
	{
		// Token: 0x1700101A RID: 4122
		// (get) Token: 0x0600573C RID: 22332 RVA: 0x0019E213 File Offset: 0x0019C413
		public Texture PageTexture
		{
			get
			{
				return this.pageTexture;
			}
		}

		// Token: 0x1700101B RID: 4123
		// (get) Token: 0x0600573D RID: 22333 RVA: 0x0019E21B File Offset: 0x0019C41B
		public JournalPageInteractionSO TopLeftPageInteraction
		{
			get
			{
				return this.topLeftPageInteraction;
			}
		}

		// Token: 0x1700101C RID: 4124
		// (get) Token: 0x0600573E RID: 22334 RVA: 0x0019E223 File Offset: 0x0019C423
		public JournalPageInteractionSO TopRightPageInteraction
		{
			get
			{
				return this.topRightPageInteraction;
			}
		}

		// Token: 0x1700101D RID: 4125
		// (get) Token: 0x0600573F RID: 22335 RVA: 0x0019E22B File Offset: 0x0019C42B
		public JournalPageInteractionSO MidLeftPageInteraction
		{
			get
			{
				return this.midLeftPageInteraction;
			}
		}

		// Token: 0x1700101E RID: 4126
		// (get) Token: 0x06005740 RID: 22336 RVA: 0x0019E233 File Offset: 0x0019C433
		public JournalPageInteractionSO MidRightPageInteraction
		{
			get
			{
				return this.midRightPageInteraction;
			}
		}

		// Token: 0x1700101F RID: 4127
		// (get) Token: 0x06005741 RID: 22337 RVA: 0x0019E23B File Offset: 0x0019C43B
		public JournalPageInteractionSO BottomLeftPageInteraction
		{
			get
			{
				return this.bottomLeftPageInteraction;
			}
		}

		// Token: 0x17001020 RID: 4128
		// (get) Token: 0x06005742 RID: 22338 RVA: 0x0019E243 File Offset: 0x0019C443
		public JournalPageInteractionSO BottomRightPageInteraction
		{
			get
			{
				return this.bottomRightPageInteraction;
			}
		}

		// Token: 0x17001021 RID: 4129
		// (get) Token: 0x06005743 RID: 22339 RVA: 0x0019E24B File Offset: 0x0019C44B
		public bool PageIsViewable
		{
			get
			{
				// A page with no gating interaction can always be viewed; otherwise it waits until
				// that interaction is complete. The ! uses Unity's null check, so a destroyed
				// asset counts as none.
				return !this.interactionSO || this.interactionSO.IsComplete;
			}
		}

		// Token: 0x17001022 RID: 4130
		// (get) Token: 0x06005744 RID: 22340 RVA: 0x0019E265 File Offset: 0x0019C465
		public InteractionSO InteractionSO
		{
			get
			{
				return this.interactionSO;
			}
		}

		// Token: 0x17001023 RID: 4131
		// (get) Token: 0x06005745 RID: 22341 RVA: 0x0019E26D File Offset: 0x0019C46D
		public Dictionary<JournalPageInteractionSO, List<PageSection>> PageSectionLists
		{
			get
			{
				// Built lazily and cached for good; after editing the section fields, call
				// InitialisePageSectionLists to rebuild.
				if (this.pageSectionLists == null)
				{
					this.InitialisePageSectionLists();
				}
				return this.pageSectionLists;
			}
		}

		// Token: 0x06005746 RID: 22342 RVA: 0x0019E284 File Offset: 0x0019C484
		public void InitialisePageSectionLists()
		{
			// Maps each interaction asset to every section it fills, so one asset used for both
			// TopLeft and MidLeft gets one key with two sections.
			this.pageSectionLists = new Dictionary<JournalPageInteractionSO, List<PageSection>>();
			this.AddPageInteraction(this.topLeftPageInteraction, PageSection.TopLeft);
			this.AddPageInteraction(this.topRightPageInteraction, PageSection.TopRight);
			this.AddPageInteraction(this.midLeftPageInteraction, PageSection.MiddleLeft);
			this.AddPageInteraction(this.midRightPageInteraction, PageSection.MiddleRight);
			this.AddPageInteraction(this.bottomLeftPageInteraction, PageSection.BottomLeft);
			this.AddPageInteraction(this.bottomRightPageInteraction, PageSection.BottomRight);
		}

		// Token: 0x06005747 RID: 22343 RVA: 0x0019E2EC File Offset: 0x0019C4EC
		private void AddPageInteraction(JournalPageInteractionSO pageInteractionSO, PageSection pageSection)
		{
			// Empty slots are skipped, so a page with no interactions ends up with an empty map.
			if (null == pageInteractionSO)
			{
				return;
			}
			if (!this.pageSectionLists.ContainsKey(pageInteractionSO))
			{
				this.pageSectionLists.Add(pageInteractionSO, new List<PageSection>());
			}
			this.pageSectionLists[pageInteractionSO].Add(pageSection);
		}

		// Token: 0x040047C4 RID: 18372
		[SerializeField]
		private InteractionSO interactionSO;

		// Token: 0x040047C5 RID: 18373
		[SerializeField]
		private Texture pageTexture;

		// Token: 0x040047C6 RID: 18374
		[SerializeField]
		private JournalPageInteractionSO topLeftPageInteraction;

		// Token: 0x040047C7 RID: 18375
		[SerializeField]
		private JournalPageInteractionSO topRightPageInteraction;

		// Token: 0x040047C8 RID: 18376
		[SerializeField]
		private JournalPageInteractionSO midLeftPageInteraction;

		// Token: 0x040047C9 RID: 18377
		[SerializeField]
		private JournalPageInteractionSO midRightPageInteraction;

		// Token: 0x040047CA RID: 18378
		[SerializeField]
		private JournalPageInteractionSO bottomLeftPageInteraction;

		// Token: 0x040047CB RID: 18379
		[SerializeField]
		private JournalPageInteractionSO bottomRightPageInteraction;

		// Token: 0x040047CC RID: 18380
		private Dictionary<JournalPageInteractionSO, List<PageSection>> pageSectionLists;
	}
}
