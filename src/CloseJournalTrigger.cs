using UnityEngine;
using fenlarix.rip;

/// <summary>
/// Script used to close the journal, which appears outside of the HUD but needs to only be
/// triggerable when you have opened from the journal in the first place.
/// </summary>
public sealed class CloseJournalTrigger : MonoBehaviour, ITriggerable
{
    /// <summary>
    /// Closes the in-game journal dialogue on the HUD singleton and always reports that the trigger
    /// was handled.
    /// </summary>
    public bool OnTrigger()
    {
        fenlarix.rip.Singleton<HUD>.Instance.InGameJournalDialogue.OnClose();
        return true;
    }
}
