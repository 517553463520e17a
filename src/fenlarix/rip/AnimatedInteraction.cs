/*
 * Declares an internal MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace fenlarix.rip
{
    internal class AnimatedInteraction : MonoBehaviour
    {
    }
}
