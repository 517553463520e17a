// Stand-in for Slate's ActorGroup as the game modified it (actor given by an EntitySO): compiled into the Game
// assembly because it names the game's EntitySO and ActorList.
using fenlarix.rip;
using UnityEngine;

namespace Slate
{
    /// <summary>A group acting on an actor: the actor set on it, or else the ActorList character of actorESO.</summary>
    public class ActorGroup : CutsceneGroup
    {
        public EntitySO actorESO;

        GameObject m_Hidden;

        public override GameObject actor
        {
            get
            {
                if (base.actor == null && actorESO)
                {
                    Character character = ActorList.Instance.GetCharacterOfType(actorESO);
                    if (character) base.actor = character.gameObject;
                }
                return base.actor;
            }
            set => base.actor = value;
        }

        /// <summary>Hides (deactivates) or shows the actor; a hidden actor is shown again when the cutscene stops.</summary>
        public void HideActor(bool hide)
        {
            GameObject go = actor;
            if (go == null) return;
            go.SetActive(!hide);
            m_Hidden = hide ? go : null;
        }

        /// <summary>Takes the group's location from the actor's pose: the group moves to the transform's position and rotation.</summary>
        public void AlignLocationWithActor(Transform actorTransform)
        {
            if (actorTransform != null) transform.SetPositionAndRotation(actorTransform.position, actorTransform.rotation);
        }

        public override void OnCutsceneStop()
        {
            if (m_Hidden != null) m_Hidden.SetActive(true);
            m_Hidden = null;
        }
    }
}
