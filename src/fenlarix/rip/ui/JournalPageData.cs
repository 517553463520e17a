using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000ABE RID: 2750
	[Serializable]
	public sealed class JournalPageData
	{
		// Token: 0x17001029 RID: 4137
		// (get) Token: 0x06005797 RID: 22423 RVA: 0x0019E9DD File Offset: 0x0019CBDD
		public string Text
		{
			// Serialized page content: text, texture and six inspection spots in a 2x3 grid of
			// left and right, top to bottom.
			get
			{
				return this._text;
			}
		}

		// Token: 0x1700102A RID: 4138
		// (get) Token: 0x06005798 RID: 22424 RVA: 0x0019E9E5 File Offset: 0x0019CBE5
		public Texture PageTexture
		{
			get
			{
				return this._pageTexture;
			}
		}

		// Token: 0x04004E5B RID: 20059
		[SerializeField]
		private string _text;

		// Token: 0x04004E5C RID: 20060
		[SerializeField]
		private Texture _pageTexture;

		// Token: 0x04004E5D RID: 20061
		[SerializeField]
		private JournalInspectionData _topLeft;

		// Token: 0x04004E5E RID: 20062
		[SerializeField]
		private JournalInspectionData _topRight;

		// Token: 0x04004E5F RID: 20063
		[SerializeField]
		private JournalInspectionData _midLeft;

		// Token: 0x04004E60 RID: 20064
		[SerializeField]
		private JournalInspectionData _midRight;

		// Token: 0x04004E61 RID: 20065
		[SerializeField]
		private JournalInspectionData _bottomLeft;

		// Token: 0x04004E62 RID: 20066
		[SerializeField]
		private JournalInspectionData _bottomRight;
	}
}
