/*
 * Passes the serialized InteractionPointData to the assigned InteractionOptionsGUI on Start, so
 * the options list builds from inspector data.
 */
using fenlarix.rip.ui;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class InteractionGuiListTest : MonoBehaviour
    {
        [SerializeField]
        private InteractionPointData data;

        [SerializeField]
        private InteractionOptionsGUI interactionOptionsGui;

        private void Start()
        {
            interactionOptionsGui.Initialise(data);
        }
    } // InteractionGuiListTest
} // fenlarix.rip.ui
