using fenlarix.rip.savedata;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Special Triggerable that allows us to inhibit saving.
    /// </summary>
    public sealed class InhibitSavesTriggerable : MonoBehaviour, ITriggerable
    {
        /// <summary>
        /// When the ITriggerable is fired, should we inhibit or uninhibit the SaveDataManager?
        /// </summary>
        [SerializeField] private bool inhibit = false;

        bool ITriggerable.OnTrigger()
        {
            SaveDataManager saveDataManager = Singleton<SaveDataManager>.Instance;
            // With no SaveDataManager the trigger still returns true, and save state is left
            // unchanged.
            if (saveDataManager == null)
                return true; // Cannot Inhibit
            else
                saveDataManager.Inhibit(this.inhibit);
            return true;
        }
    }
}
