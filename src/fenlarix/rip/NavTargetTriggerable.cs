using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Set the target point for AI walk
    /// </summary>
    public class NavTargetTriggerable : MonoBehaviour, ITriggerable
    {
        [SerializeField] private EntitySO entity;
        [SerializeField] private MarkerSO targetMarker;
        [SerializeField] private bool walkOnly = true;

        /// <summary>
        /// Set the target point for AI walk
        /// </summary>
        /// <returns>True means that process is a success</returns>
        private bool SetNavTarget()
        {
            // Both the marker asset and its scene instance are required. Otherwise this returns
            // false without touching any character.
            if (null != targetMarker && null != targetMarker.Instance)
            {
                Transform targetTransform = targetMarker.Instance.transform;

                // A missing character or a missing movement component returns false before any
                // target is set.
                Character character = Singleton<ActorList>.Instance.GetCharacterOfType(entity);
                if (!character)
                {
                    return false;
                    
                }

                CharacterMovement characterMovement = character.CharacterMovement;
                if (!characterMovement)
                {
                    return false;
                }
                // Success is whatever SetTargetPoint reports. walkOnly is true unless changed in
                // the inspector.
                return characterMovement.SetTargetPoint(targetTransform, walkOnly);
            }
            return false;
        }

        bool ITriggerable.OnTrigger()
        {
            return this.SetNavTarget();
        }
    }
}
