/*
 * Links the journal's close animator state to the Journal: entering it marks the journal closed,
 * and leaving it calls OnCloseComplete, which deactivates the journal and raises its hide
 * callback.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
	public sealed class JournalCloseBehaviour : StateMachineBehaviour
	{
		private JournalReference _journalReference;
		private Journal _journal;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (null == this._journal)
			{
				if (false == GetReferenceToJournal(animator))
				{
					return;
				}
			}

			// Clearing IsOpen here makes Journal.Close return early while the close animation
			// plays.
			this._journal.IsOpen = false;
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (null == this._journal)
			{
				if (false == GetReferenceToJournal(animator))
				{
					return;
				}
			}

			// Set these back in case we exit before start...
			this._journal.IsOpen = true;
			this._journal.OnCloseComplete();
		}

		/// <summary>
		/// Looks only on the animator's own GameObject; if the reference or its Journal is missing,
		/// callers skip and retry on the next state event.
		/// </summary>
		private bool GetReferenceToJournal(Component component)
		{
			this._journalReference = component.GetComponent<JournalReference>();
			if (null == this._journalReference)
			{
				return false;
			}
			this._journal = this._journalReference.Journal;
			if (null == this._journal)
			{
				return false;
			}

			return true;
		}
	}
}
