using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000ABD RID: 2749
	[Serializable]
	public sealed class JournalInspectionData
	{
		// Token: 0x17001027 RID: 4135
		// (get) Token: 0x06005792 RID: 22418 RVA: 0x0019E866 File Offset: 0x0019CA66
		public string Text
		{
			// Serialized text for one inspection spot on a journal page, paired with the
			// interaction it points at.
			get
			{
				return this.text;
			}
		}

		// Token: 0x17001028 RID: 4136
		// (get) Token: 0x06005793 RID: 22419 RVA: 0x0019E86E File Offset: 0x0019CA6E
		public InteractionSO TargetInteraction
		{
			get
			{
				return this.targetInteraction;
			}
		}

		// Token: 0x04004E59 RID: 20057
		[SerializeField]
		private string text;

		// Token: 0x04004E5A RID: 20058
		[SerializeField]
		private InteractionSO targetInteraction;
	}
}
