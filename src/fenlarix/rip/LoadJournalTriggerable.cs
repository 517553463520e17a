/*
 * When triggered, loads the configured journal, passing false to LoadJournal. With no
 * configuration set it does nothing but still reports success.
 */
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// A ITriggerable that loads a journal
    /// </summary>
    public sealed class LoadJournalTriggerable : MonoBehaviour, ITriggerable
    {
        [SerializeField] public JournalConfigurationSO journalConfig = null;
        
        public bool LoadJournal()
        {
            if (journalConfig)
                journalConfig.LoadJournal(false);
            return true;
        }

        bool ITriggerable.OnTrigger()
        {
            return this.LoadJournal();
        }
    }
}
