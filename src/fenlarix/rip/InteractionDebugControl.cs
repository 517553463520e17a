/*
 * Each frame lists every interaction of each InteractionManager found in the scene, colored as
 * complete, then active, then inactive.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class InteractionDebugControl : DebugControl
    {
        protected override void UpdateDebugInfo()
        {
            debugText = "// Interactions\n";

            string colorInactive = "<color=#ff00ffff>";
            string colorActive = "<color=#00ffffff>";
            string colorComplete = "<color=#00ff00ff>";

            // The managers are searched anew every frame, and only active objects are found.
            InteractionManager[] managers = FindObjectsOfType<InteractionManager>();
            foreach (InteractionManager manager in managers)
            {
                foreach (var item in manager.Interactions)
                {
                    string color = item.Complete ? colorComplete : item.Active ? colorActive : colorInactive;
                    // The quoted name:type label is padded to 32 columns. Running is printed
                    // before complete, so arguments 4 and 3 appear out of order in the format.
                    debugText += string.Format("{0} {1} active: {2} running: {4} complete: {3}</color>\n",
                        color,
                        ("\"" + item.name + ":" + item.interaction.GetType().Name + "\"").PadRight(32),
                        item.Active.ToString().PadRight(5),
                        item.Complete.ToString().PadRight(5),
                        item.Running.ToString().PadRight(5)
                    );
                }
            }

            debugText += "\n\n";
        }
    }
}
