/*
 * When triggered, asks the journal load manager to load the assigned journal asset, and always
 * reports success.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
  public class LoadInventoryJournal : MonoBehaviour, ITriggerable
  {
    [SerializeField]
    private JournalSO _journalSO;

    public bool OnTrigger()
    {
      Singleton<JournalLoadManager>.Instance.LoadInventoryJournal(_journalSO);
      return true;
    }
  }
}
