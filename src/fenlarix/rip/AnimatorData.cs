/*
 * A serializable pair of an EntitySO and its RuntimeAnimatorController, set in the inspector
 * through private fields and read or replaced through properties.
 */
using UnityEngine;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class AnimatorData : IData<AnimatorData>
    {
        [SerializeField] private EntitySO entity;
        [SerializeField] private RuntimeAnimatorController controller;

        public EntitySO Entity
        {
            get => entity;
            set => entity = value;
        }

        public RuntimeAnimatorController Controller
        {
            get => controller;
            set => controller = value;
        }
    }
}
