using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// just a simple class to let us refresh the shadow buffer when the character gets
    /// switched or added or removed.
    /// 
    /// Other code is reponsible for draw and refreshing the actual buffer each frame as necessary.
    /// </summary>
    public sealed class CharacterListShadowRefresher : Singleton<CharacterListShadowRefresher>
    {
        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();

            // Persist keeps this refresher alive across scene loads so list updates are still
            // handled.
            Singleton<CharacterListShadowRefresher>.Persist = true;
        }

        void Awake()
        {
            // The handler is never removed here, so the subscription lasts as long as the event
            // source.
            ActorList.OnListUpdated += OnCharacterListUpdate;
        }

        public void OnCharacterListUpdate()
        {
            List<Transform> newTargets = new List<Transform>();
            var drawMultipleTargets = GameObject.FindObjectOfType<DynamicShadowProjector.DrawMultipleTargetObjects>();
            if ( drawMultipleTargets != null ) {

                // Targets that are not under a Character are kept, and every character target is
                // rebuilt from the current actor list, so removed characters drop out and no
                // character appears twice.
                var shadowTargets = drawMultipleTargets.ShadowTargets;
                if ( shadowTargets != null ) {
                    foreach ( var t in shadowTargets ) {
                        if ( t != null ) {
                            Character character = t.gameObject.GetComponentInParent<Character>();
                            if ( ! character ) {
                                newTargets.Add( t );
                            }
                        }
                    }
                }


                var characterList = ActorList.Instance.GetCharacterList();
                if ( characterList != null ) {
                    foreach ( var character in characterList ) {
                        newTargets.Add( character.transform );
                    }
                }

                drawMultipleTargets.ShadowTargets = newTargets;
                // Assigning the list is not enough; the command buffer must be marked dirty for
                // the new targets to be drawn.
                drawMultipleTargets.SetCommandBufferDirty();
            }
        }
    }
}
