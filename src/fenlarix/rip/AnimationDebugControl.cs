/*
 * Writes one line per character in the actor list, using the first Animator found under that
 * character, showing its root position, root rotation, velocity and angular velocity, with names
 * padded to 16 characters.
 */
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class AnimationDebugControl : DebugControl
    {
        protected override void UpdateDebugInfo()
        {
            debugText = "// Anim\n";
            var characterList = Singleton<ActorList>.Instance.GetCharacterList();

            var animators = characterList.Select( c => c.GetComponentInChildren<Animator>() );
            foreach(var animator in animators)
            {
                string pad1 = animator.name.PadRight(16), pos = animator.rootPosition.ToString(), rot = animator.rootRotation.ToString();
                string vel = animator.velocity.ToString(), ang = animator.angularVelocity.ToString();
                debugText += $"{pad1} pos{pos} rot{rot} vel{vel} ang{ang}\n";
            }

            debugText += "\n\n";
        }
    }
}
