using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Ties a tag named in a conversation's script to the object whose ITriggerables fire on it.
    /// </summary>
    [System.Serializable]
    public struct TriggerableMapping
    {
        [SerializeField]
        public string triggerableTag;
        [SerializeField]
        public MonoBehaviour triggerable;
    }
}
