/*
 * Asset pairing a journal with an optional interaction prefab, then handing the journal to the
 * journal load manager singleton as either the inventory journal or an in-game journal.
 */
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "JournalConfigSO", menuName = "Scriptable Objects/Journal/Journal Configuration", order = 1)]
    public class JournalConfigurationSO : ScriptableObject
    {
        [SerializeField] public fenlarix.rip.ui.JournalSO   journal;
        [SerializeField] public GameObject              interactionPrefab;                   // This will be the hot spot gizmo or prefab for the game.
        [SerializeField] public bool                    isInventoryJournal;

        public void LoadJournal(bool forceSetAsInventoryJournal)
        {
            if (null == journal)
                return;

            // A null prefab leaves the journal's current InteractionsPrefab as it is instead of
            // clearing it.
            if (null != interactionPrefab)
                journal.InteractionsPrefab = interactionPrefab;
                
            // Either the caller's flag or the asset's own flag picks the inventory route; only
            // when both are false is it loaded in-game.
            if (forceSetAsInventoryJournal || isInventoryJournal)
                Singleton<JournalLoadManager>.Instance.LoadInventoryJournal(journal);
            else
                Singleton<JournalLoadManager>.Instance.LoadInGameJournal(journal);
        }
    }
}
