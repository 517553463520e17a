/*
 * A serializable pairing of an eUserBehaviour value with a MonoBehaviour reference named
 * triggerable.
 */
using System;
using UnityEngine;

namespace fenlarix.rip {
    [Serializable]
    public sealed class TriggerOnBehaviour
    {
        [SerializeField]
        public eUserBehaviour userBehaviour;
        [SerializeField]
        public MonoBehaviour triggerable;
    }
}
