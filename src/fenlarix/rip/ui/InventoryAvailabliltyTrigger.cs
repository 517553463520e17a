/*
 * Lets a scripted trigger switch inventory access on the HUD: when fired it enables the inventory
 * if _enable is set and disables it otherwise, and it always returns true.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public class InventoryAvailabliltyTrigger : MonoBehaviour, ITriggerable
    {        
        [SerializeField][Tooltip("Whether this trigger should enable or disable the inventory")]
        private bool                _enable = false;
    
        void Start()
        {
            
        }

        public bool OnTrigger()
        {
            if(_enable)
            {
                Singleton<HUD>.Instance.EnableInventory();
            }
            else
            {
                Singleton<HUD>.Instance.DisableInventory();
            }

            return true;
        }
    }
}
