using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000AC2 RID: 2754
	public sealed class JournalPageTurnBehaviour : StateMachineBehaviour
	{
		// Token: 0x060057B3 RID: 22451 RVA: 0x0019EBAB File Offset: 0x0019CDAB
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (this._journal == null && !this.GetReferenceToJournal(animator))
			{
				return;
			}
			this._journal.SetPageVisibility(true);
		}

		// Token: 0x060057B4 RID: 22452 RVA: 0x0019EBCD File Offset: 0x0019CDCD
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (this._journal == null && !this.GetReferenceToJournal(animator))
			{
				return;
			}
			this._journal.PageTurnFinished();
		}

		// Token: 0x060057B5 RID: 22453 RVA: 0x0019EBF0 File Offset: 0x0019CDF0
		private bool GetReferenceToJournal(Component component)
		{
			this._journalReference = component.GetComponent<JournalReference>();
			if (this._journalReference == null)
			{
				return false;
			}
			this._journal = this._journalReference.Journal;
			return !(this._journal == null);
		}

		// Token: 0x04004E69 RID: 20073
		private JournalReference _journalReference;

		// Token: 0x04004E6A RID: 20074
		private Journal _journal;
	}
}
