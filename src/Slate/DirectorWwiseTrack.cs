using UnityEngine;

namespace Slate
{
    /// <summary>
    /// Wwise track of the cutscene itself: with no group actor, its clips play on the cutscene's object.
    /// </summary>
    public class DirectorWwiseTrack : WwiseTrack
    {
        public override GameObject actor
        {
            get
            {
                GameObject groupActor = base.actor;
                return groupActor != null ? groupActor : (root as Component)?.gameObject;
            }
        }
    }
}
