/*
 * When triggered, unlocks the assigned collectable, asks the HUD singleton to display it, and
 * always reports success by returning true.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class UnlockCollectableTriggerable : MonoBehaviour, ITriggerable
    {
        #region Components
        [SerializeField]
        private CollectableItemDataSO collectableDataSO = null;
        #endregion

        private void Start()
        {
	        
        }

        bool ITriggerable.OnTrigger()
        {
	        collectableDataSO.Unlock();
            Singleton<HUD>.Instance.ShowCollectable(collectableDataSO);
            return true;
        }
    }
}
