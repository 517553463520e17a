using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000AC0 RID: 2752
	[Serializable]
	[CreateAssetMenu(fileName = "JournalPageInterationSO", menuName = "Scriptable Objects/Journal/Page Interaction", order = 3)]
	public class JournalPageInteractionSO : ScriptableObject
	{
		// Token: 0x1700102B RID: 4139
		// (get) Token: 0x060057A7 RID: 22439 RVA: 0x0019EAC6 File Offset: 0x0019CCC6
		// (set) Token: 0x060057A8 RID: 22440 RVA: 0x0019EACE File Offset: 0x0019CCCE
		public InteractionSO Interaction
		{
			// Asset that links one journal page section to an interaction, with the text shown
			// there.
			get
			{
				return this.interaction;
			}
			set
			{
				this.interaction = value;
			}
		}

		// Token: 0x1700102C RID: 4140
		// (get) Token: 0x060057A9 RID: 22441 RVA: 0x0019EAD7 File Offset: 0x0019CCD7
		// (set) Token: 0x060057AA RID: 22442 RVA: 0x0019EADF File Offset: 0x0019CCDF
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		// Token: 0x1700102D RID: 4141
		// (get) Token: 0x060057AB RID: 22443 RVA: 0x0019EAE8 File Offset: 0x0019CCE8
		// (set) Token: 0x060057AC RID: 22444 RVA: 0x0019EAF0 File Offset: 0x0019CCF0
		public PageSection IconLocation
		{
			// Where on the page this entry's icon goes; used as a PageSection bit in the icon
			// controller's hover mask.
			get
			{
				return this.iconLocation;
			}
			set
			{
				this.iconLocation = value;
			}
		}

		// Token: 0x04004E65 RID: 20069
		[SerializeField]
		private PageSection iconLocation;

		// Token: 0x04004E66 RID: 20070
		[SerializeField]
		private string text;

		// Token: 0x04004E67 RID: 20071
		[SerializeField]
		private InteractionSO interaction;
	}
}
