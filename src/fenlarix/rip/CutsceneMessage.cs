using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Handles enabling or disabling cloth simulation on a character when triggered.
    /// Note: This solution will only work if there is one major animated character in the environment, otherwise a song & dance would be needed to keep track of which characters have cloth enabled.
    /// </summary>
    public sealed class CutsceneMessage : MonoBehaviour, ITriggerable
    {
        [SerializeField]
        private EntitySO entity;
        [SerializeField]
        private bool enableCloth;
        [SerializeField]
        private bool disableCloth;

        /// <summary>
        /// When both flags are set, cloth is enabled and then disabled, so disabled wins.
        /// </summary>
        private bool ProcessMessages()
        {
            bool success = true;

            // Cloth
            if ( enableCloth ) {
                EnableCloth( true );
            }
            if ( disableCloth ) {
                EnableCloth( false );
            }

            // final
            if ( !success ) {
                Debug.LogError( name + ": Not all messages processed successfully." );
            }
            return success;
        }

        public bool EnableCloth( bool enable )
        {
            // The method returns true whenever the character is found, even if it has no
            // locomotion agent and nothing changes.
            if ( null != entity ) {
                var actor = ActorList.Instance.GetCharacterOfType( entity );

                if ( actor ) {
                    LocomotionSimpleAgent locomotion = actor.GetComponentInChildren<LocomotionSimpleAgent>();
                    if ( locomotion ) {
                        locomotion.EnableClothSimulation( enable );
                    }
                    return true;
                } else {
                    Debug.LogError( name + ": character of entity type " + entity.name + " not found." );
                }
            } else {
                Debug.LogError( name + ": entity not specified." );
            }
            return false;
        }


        /// <summary>
        /// The result is always true, because ProcessMessages does not read EnableCloth's return
        /// value.
        /// </summary>
        bool ITriggerable.OnTrigger()
        {
            return ProcessMessages();
        }
    }
}
