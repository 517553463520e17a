using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// A Triggerable component that Triggers by default;
    /// This class can be extended to include various specific Ink State tracking functions
    /// </summary>
    public sealed class TriggerOnInkState : MonoBehaviour, ITriggerable
    {
        /// <summary>
        /// OnTrigger returns exactly this flag. If it is false, the trigger reports failure every
        /// time.
        /// </summary>
        [SerializeField] bool InkStateTriggered = true;

        private bool CheckInkState()
        {
            // Base version of this class simply triggers on with the serialized bool
            return InkStateTriggered;
        }

        bool ITriggerable.OnTrigger()
        {
            return this.CheckInkState();
        }
    }

}
