using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;
public sealed class ExamineJournalTrigger : MonoBehaviour, ITriggerable {
    [SerializeField]
    private JournalConfigurationSO journalOverwriteConfig;
    /// <summary>
    /// Loads the override journal configuration if one is set, then asks the HUD to show the
    /// journal. It always reports the trigger as handled.
    /// </summary>
    public bool OnTrigger() {
        if (journalOverwriteConfig != null) journalOverwriteConfig.LoadJournal(forceSetAsInventoryJournal: false);

        //This delay is for when you hit an item and then switch to it before the animation is complete, it would show a glitch visual on the first frame
        //Putting it there 1 frame later fixes this
        Invoke("RequestShowJournal", 0.016f);
        return true;
    }

    private void RequestShowJournal()
    {
        HUD.Instance.RequestShowInGameJournal(gameObject);
    }
}
