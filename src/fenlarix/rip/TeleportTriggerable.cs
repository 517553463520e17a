/*
 * When triggered, moves and rotates each listed entity's root object to its marker, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public class TeleportTriggerable : MonoBehaviour, ITriggerable
    {
        [System.Serializable]
        public struct PorteeData
        {
            public EntitySO entity;
            public MarkerSO teleportMarker;
        }

        [SerializeField]
        private List<PorteeData> porteeList;

        bool ITriggerable.OnTrigger()
        {
            return TriggerTeleport();
        }

        public bool TriggerTeleport()
        {
            for (int i = 0; i< porteeList.Count; ++i)
            {
                // Entries with no entity or no root are skipped, and the method reports success
                // regardless, so one missing entity does not stop the rest.
                if (porteeList[i].entity?.Root != null)
                {
                    porteeList[i].entity.Root.transform.position = porteeList[i].teleportMarker.position;
                    porteeList[i].entity.Root.transform.rotation = porteeList[i].teleportMarker.rotation;
                }
            }

            return true;
        }
    }
}
