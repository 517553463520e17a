/*
 * Builds one colored debug line per character in the actor list, showing its name, config, tag,
 * whether it is controllable and whom it follows.
 */
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class CharacterDebugControl : DebugControl
    {
        protected override void UpdateDebugInfo()
        {
            debugText = "// Characters\n";

            // Unity rich-text colors written as RRGGBBAA hex; each line closes its tag.
            string colorLeader = "<color=#00ffffff>";
            string colorPlayer = "<color=#00ff00ff>";
            string colorNPC = "<color=#00ff00ff>";

            ActorList actorList = Singleton<ActorList>.Instance;
            if (actorList)
            {
                // Fields are padded to fixed widths, and a missing config becomes 16 spaces, so
                // the columns line up. An ActivePlayer tag takes the leader color before the
                // Player check is made.
                debugText += string.Join("\n", actorList.GetCharacterList().Select(c =>
                    string.Format("{0} {1} {2} {3} {4} {5}</color>",
                        c.CompareTag("ActivePlayer") ? colorLeader : c.CompareTag("Player") ? colorPlayer : colorNPC,
                        c.name.PadRight(16),
                        c.CharacterConfig ? c.CharacterConfig.Config.ToString().PadRight(16) : string.Empty.PadRight(16),
                        c.tag.PadRight(12),
                        c.controllable ? "controllable: Yes" : "controllable: No ",
                        string.Format("following: {0}", c.CharacterMovement && c.CharacterMovement.Leader ? c.CharacterMovement.Leader.name : "none")
                    )).ToArray());
            }

            debugText += "\n\n";
        }
    }
}
