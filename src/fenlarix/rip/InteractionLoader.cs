/*
 * A component holding only a reference to an interaction collection asset.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class InteractionLoader:MonoBehaviour
    {
        [SerializeField] private InteractionCollectionSO interactions;
    }
}
