using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Simple wrapper container for actor objects that need to be serializable in the inspector but also typed as an Actor.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class Actor : MonoBehaviour
    {
        public MonoBehaviour actor;

        public IActor Get()
        {
            // Returns null when nothing is assigned or the assigned behaviour does not implement
            // IActor.
            return actor as IActor;
        }
    }
}
