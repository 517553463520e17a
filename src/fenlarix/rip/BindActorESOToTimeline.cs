/*
 * When BindActors runs, which Start does once, it fetches the PlayableDirector on this GameObject.
 * If there is none, it logs an error with the object's name and stops. Otherwise, when actorESO is
 * assigned, it asks the ActorList singleton for the Character of that type.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace fenlarix.rip {
    public sealed class BindActorESOToTimeline : MonoBehaviour
    {
        public EntitySO actorESO;

        void Start()
        {
            BindActors ();
        }

        public void BindActors () {
            PlayableDirector pd = GetComponent<PlayableDirector> ();
            if (null == pd) {
                string error = "No PlayableDirector component attached to gameObject" + transform.gameObject.name;
                Debug.LogError(error);
                return;
            }

            Character character = null;
            if (actorESO != null) {
                character = Singleton<ActorList>.Instance.GetCharacterOfType(actorESO);
            }
        }
    }
}
