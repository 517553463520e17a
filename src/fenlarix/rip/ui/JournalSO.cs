using System;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000AC4 RID: 2756
	[Serializable]
	[CreateAssetMenu(fileName = "JournalSO", menuName = "Scriptable Objects/Journal/Journal")]
	public sealed class JournalSO : ScriptableObject
	{
		// Token: 0x1700102E RID: 4142
		// (get) Token: 0x060057BA RID: 22458 RVA: 0x0019EC57 File Offset: 0x0019CE57
		public string LocalisationPath
		{
			get
			{
				return this._localisationPath;
			}
		}

		// Token: 0x060057BB RID: 22459 RVA: 0x0019EC5F File Offset: 0x0019CE5F
		private void Awake()
		{
			if (this._activeJournalPages == null)
			{
				this._activeJournalPages = new List<JournalPageSO>();
			}
		}

		// Token: 0x060057BC RID: 22460 RVA: 0x0019EC74 File Offset: 0x0019CE74
		private void Initialise()
		{
			// Forces the first JournalPages read to build the list once callbacks are in place.
			this._pageRefreshRequired = true;
			this.InitialiseCallbacks();
			this._initialised = true;
		}

		// Token: 0x060057BD RID: 22461 RVA: 0x0019EC89 File Offset: 0x0019CE89
		private void OnInteractionBecameActive(IInteraction interaction)
		{
			this._pageRefreshRequired = true;
		}

		// Token: 0x1700102F RID: 4143
		// (get) Token: 0x060057BE RID: 22462 RVA: 0x0019EC92 File Offset: 0x0019CE92
		public JournalPageSO[] RawJournalPages
		{
			get
			{
				return this.journalPages;
			}
		}

		// Token: 0x17001030 RID: 4144
		// (get) Token: 0x060057BF RID: 22463 RVA: 0x0019EC9A File Offset: 0x0019CE9A
		public JournalPageSO[] JournalPages
		{
			get
			{
				// Setup runs lazily on first read, not in Awake, because page assets may not be
				// ready when this asset loads.
				if (!this._initialised)
				{
					this.Initialise();
				}
				if (this._pageRefreshRequired)
				{
					this.RefreshPages();
					this._pageRefreshRequired = false;
				}
				// Returns a copy so callers cannot change the cached list.
				return this._activeJournalPages.ToArray();
			}
		}

		// Token: 0x060057C0 RID: 22464 RVA: 0x01082414 File Offset: 0x01080614
		private void InitialiseCallbacks()
		{
			foreach (JournalPageSO journalPageSO in this.journalPages)
			{
				foreach (KeyValuePair<JournalPageInteractionSO, List<PageSection>> keyValuePair in journalPageSO.PageSectionLists)
				{
					// Each JournalPageInteractionSO is expected to have Interaction set, since it
					// is dereferenced without a check.
					Interaction interaction = keyValuePair.Key.Interaction.Interaction;
					if (interaction)
					{
						// The shared list stops a second subscription when several pages use the
						// same interaction.
						if (this._registeredInteractions.Contains(interaction))
						{
							continue;
						}
						// Removes before adding so the handler is never attached twice to the same
						// event.
						interaction.OnInteractionBecameActive -= this.OnInteractionBecameActive;
						interaction.OnInteractionBecameActive += this.OnInteractionBecameActive;
						this._registeredInteractions.AddUnique(interaction);
					}
				}
			}
		}

		// Token: 0x060057C1 RID: 22465 RVA: 0x010824DC File Offset: 0x010806DC
		private void RefreshPages()
		{
			this._activeJournalPages.Clear();
			foreach (JournalPageSO journalPageSO in this.journalPages)
			{
				if (!journalPageSO.PageIsViewable)
				{
					continue;
				}
				// A viewable page with no section interactions is always listed; one with sections
				// is listed once any of its interactions is active.
				if (journalPageSO.PageSectionLists.Count == 0)
				{
					this._activeJournalPages.Add(journalPageSO);
				}
				else
				{
					foreach (KeyValuePair<JournalPageInteractionSO, List<PageSection>> keyValuePair in journalPageSO.PageSectionLists)
					{
						// Sections whose interaction has no runtime object do not make the page
						// visible.
						if (keyValuePair.Key.Interaction.Interaction == null)
						{
							continue;
						}
						if (keyValuePair.Key.Interaction.Interaction.Active)
						{
							this._activeJournalPages.Add(journalPageSO);
							break;
						}
					}
				}
			}
			// An empty journal still shows a blank left page, and the parity check below then pads
			// it to a spread.
			if (this._activeJournalPages.Count < 1)
			{
				this._activeJournalPages.Add(this.blankLeftPage);
			}
			// Pages are shown in pairs, so an odd count gets a blank right page; e.g. 3 unlocked
			// pages become 4.
			if (this._activeJournalPages.Count % 2 != 0)
			{
				this._activeJournalPages.Add(this.blankRightPage);
			}
		}

		// Token: 0x17001031 RID: 4145
		// (get) Token: 0x060057C2 RID: 22466 RVA: 0x0019ECD2 File Offset: 0x0019CED2
		public GameObject JournalPrefab
		{
			get
			{
				return this._journalPrefab;
			}
		}

		// Token: 0x17001032 RID: 4146
		// (get) Token: 0x060057C3 RID: 22467 RVA: 0x0019ECDA File Offset: 0x0019CEDA
		// (set) Token: 0x060057C4 RID: 22468 RVA: 0x0019ECE2 File Offset: 0x0019CEE2
		public GameObject InteractionsPrefab
		{
			get
			{
				return this._interactionsPrefab;
			}
			set
			{
				this._interactionsPrefab = value;
			}
		}

		// Token: 0x17001033 RID: 4147
		// (get) Token: 0x060057C5 RID: 22469 RVA: 0x0019ECEB File Offset: 0x0019CEEB
		public string Name
		{
			get
			{
				return this._name;
			}
		}

		// Token: 0x17001034 RID: 4148
		// (get) Token: 0x060057C6 RID: 22470 RVA: 0x0019ECF3 File Offset: 0x0019CEF3
		public bool CloseButtonEnabled
		{
			get
			{
				return this._closeButtonEnabled;
			}
		}

		// Token: 0x17001035 RID: 4149
		// (get) Token: 0x060057C7 RID: 22471 RVA: 0x0019ECFB File Offset: 0x0019CEFB
		public string JournalOpenSound
		{
			get
			{
				return this._journalOpenSound;
			}
		}

		// Token: 0x17001036 RID: 4150
		// (get) Token: 0x060057C8 RID: 22472 RVA: 0x0019ED03 File Offset: 0x0019CF03
		public string JournalCloseSound
		{
			get
			{
				return this._journalCloseSound;
			}
		}

		// Token: 0x060057C9 RID: 22473 RVA: 0x0019ED0B File Offset: 0x0019CF0B
		public void RequestPageRefresh()
		{
			// Sets a flag only; the rebuild happens on the next JournalPages read.
			this._pageRefreshRequired = true;
		}

		// Token: 0x04004E6E RID: 20078
		[SerializeField]
		private string _name = "[Set Name]";

		// Token: 0x04004E6F RID: 20079
		[SerializeField]
		private string _journalOpenSound;

		// Token: 0x04004E70 RID: 20080
		[SerializeField]
		private string _journalCloseSound;

		// Token: 0x04004E71 RID: 20081
		[SerializeField]
		private GameObject _journalPrefab;

		// Token: 0x04004E72 RID: 20082
		[SerializeField]
		private GameObject _interactionsPrefab;

		// Token: 0x04004E73 RID: 20083
		[SerializeField]
		private string _localisationPath = string.Empty;

		// Token: 0x04004E74 RID: 20084
		[SerializeField]
		private JournalPageSO blankLeftPage;

		// Token: 0x04004E75 RID: 20085
		[SerializeField]
		private JournalPageSO blankRightPage;

		// Token: 0x04004E76 RID: 20086
		[SerializeField]
		private JournalPageSO[] journalPages;

		// Token: 0x04004E77 RID: 20087
		[SerializeField]
		private bool _closeButtonEnabled;

		// Token: 0x04004E78 RID: 20088
		private List<JournalPageSO> _activeJournalPages = new List<JournalPageSO>();

		// Token: 0x04004E79 RID: 20089
		private List<Interaction> _registeredInteractions = new List<Interaction>();

		// Token: 0x04004E7A RID: 20090
		private bool _pageRefreshRequired;

		// Token: 0x04004E7B RID: 20091
		private bool _initialised;
	}
}
