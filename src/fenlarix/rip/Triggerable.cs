/*
 * A scene component holding a MonoBehaviour reference to expose as ITriggerable, plus a helper
 * that calls OnTrigger on each list entry implementing that interface.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class Triggerable : MonoBehaviour
    {
        [SerializeField]
        public MonoBehaviour triggerable;

        /*============================== METHODS  ===============================*/

        public ITriggerable Get()
        {
            ITriggerable t = triggerable as ITriggerable;

            return t;
        }

        public static void TriggerEvents(List<MonoBehaviour> triggerables)
        {
            // Null or destroyed entries, and entries not implementing ITriggerable, are skipped.
            // The result of OnTrigger is ignored.
            foreach (var obj in triggerables)
            {
                if(obj != null)
                {
                    var o = obj as ITriggerable;
                    if (o != null)
                    {
                        o.OnTrigger();
                    }
                }
            }
        }
    }
}
