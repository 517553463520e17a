/*
 * A plain holder for two GameObject references, oldActor and newActor, with no behaviour.
 */
using UnityEngine;

namespace fenlarix.rip {
    public sealed class CharacterStartMark
    {
        public GameObject oldActor;
        public GameObject newActor;
    }
}
