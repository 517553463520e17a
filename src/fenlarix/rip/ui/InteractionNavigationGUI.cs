/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class InteractionNavigationGUI : MonoBehaviour
    {
    }
}
