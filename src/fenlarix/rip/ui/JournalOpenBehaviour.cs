using UnityEngine;

namespace fenlarix.rip.ui
{
	// Token: 0x02000ABF RID: 2751
	public sealed class JournalOpenBehaviour : StateMachineBehaviour
	{
		// Token: 0x0600579C RID: 22428 RVA: 0x01082378 File Offset: 0x01080578
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The Journal lookup is cached after the first success; if no JournalReference or
			// Journal is found, the callback does nothing and the lookup runs again next time.
			if (this._journal == null && !this.GetReferenceToJournal(animator))
			{
				return;
			}
			// The journal counts as closed for the whole opening animation, and as open only when
			// the state exits.
			this._journal.IsOpen = false;
		}

		// Token: 0x0600579D RID: 22429 RVA: 0x01082399 File Offset: 0x01080599
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (this._journal == null && !this.GetReferenceToJournal(animator))
			{
				return;
			}
			this._journal.IsOpen = true;
			// Set IsOpen before OnOpenComplete so handlers see the journal as open.
			this._journal.OnOpenComplete();
		}

		// Token: 0x0600579E RID: 22430 RVA: 0x0019EA08 File Offset: 0x0019CC08
		private bool GetReferenceToJournal(Component component)
		{
			// Looks only on the Animator's own object, not on parents or children.
			this._journalReference = component.GetComponent<JournalReference>();
			if (this._journalReference == null)
			{
				return false;
			}
			this._journal = this._journalReference.Journal;
			return !(this._journal == null);
		}

		// Token: 0x04004E63 RID: 20067
		private JournalReference _journalReference;

		// Token: 0x04004E64 RID: 20068
		private Journal _journal;
	}
}
