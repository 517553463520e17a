/*
 * Serializable entry that links a character to its speaker, entity and camera settings, with a
 * look-at target type that can fall back to the character's face defaults.
 */
using UnityEngine;

namespace fenlarix.rip
{
    [System.Serializable]
    public struct SpeakerCameraMapping
    {
        [SerializeField]
        public string character;
        [SerializeField]
        [ShowInInspector, LabelOverride("[DEPRECATED] Speaker")]
        public GameObject speaker;
        [SerializeField, HideInInspector]
        public Character characterComp;

        [SerializeField]
        public EntitySO entity;

        [SerializeField]
        [ShowInInspector, LabelOverride("[DEPRECATED] Camera")]
        public Camera camera;
        [SerializeField]
        public CameraSettingsSO cameraSO;

        [SerializeField]
        private LookAtTargetType lookAtTargets;

        public LookAtTargetType LookAtTargets
        { 
            get
            { 
                // An Undefined setting defers to characterComp.Face.LookAtTargetDefaults, but only
                // when both characterComp and its Face exist; otherwise the stored value is
                // returned, even if it is Undefined.
                if ((LookAtTargetType.Undefined == lookAtTargets) &&
                    characterComp &&
                    characterComp.Face)
                {
                    return characterComp.Face.LookAtTargetDefaults;
                }

                return lookAtTargets;
            }
        }
    }
}
