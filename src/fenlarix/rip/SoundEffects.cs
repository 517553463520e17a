/*
 * Posts Wwise events on this object for footsteps, foley and effects; footsteps first set the
 * Footsteps switch from the physics material under the object.
 */
using UnityEngine;
namespace fenlarix.rip
{
    [DisallowMultipleComponent]
    internal sealed class SoundEffects : MonoBehaviour
    {
        public void Footstep(string eventName)
        {
            var materialName = string.Empty;
            if(Physics.Raycast(transform.position,Vector3.down, out var raycastHit) && raycastHit.collider && raycastHit.collider.material)
            {
                materialName = raycastHit.collider.material.name;
                // Instanced material names carry a " (Instance)" suffix, so only the text before
                // the first space is used as the switch value.
                var split = materialName.Split(' ');
                AkSoundEngine.SetSwitch("Footsteps", split[0], gameObject);
            }
            PlayEvent(eventName, gameObject);
        }
        public void Foley(string eventName)
        {
            PlayEvent(eventName, gameObject);
        }
        public void SFX(string eventName)
        {
            PlayEvent(eventName, gameObject);
        }
        public static void PlayEvent(string eventName, GameObject gameObject) 
        {
            AkSoundEngine.PostEvent(eventName, gameObject);
        }
    }
}
