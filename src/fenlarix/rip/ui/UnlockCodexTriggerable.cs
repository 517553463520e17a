/*
 * When triggered, unlocks the assigned codex entry, asks the HUD singleton to show it, and always
 * reports success by returning true.
 */
using UnityEngine;
using UnityEngine.UI;
using fenlarix.rip;

namespace fenlarix.rip.ui
{
    public class UnlockCodexTriggerable : MonoBehaviour, ITriggerable
    {
        #region Components
        [SerializeField]
        private CodexDataSO codexDataSO = null;
        #endregion

        private void Start()
        {
	        
        }

        bool ITriggerable.OnTrigger()
        {
            codexDataSO.Unlock();
            Singleton<HUD>.Instance.ShowCodex(codexDataSO);
            return true;
        }
    }
}
