using System;
using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip
{
    [Serializable]
    public sealed class VariantWeight
    {
        public int variant;
        public float weight;
    }

    /// <summary>
    /// Sets an integer parameter to a weighted random variant on state machine entry.
    /// </summary>
    public sealed class VariantStateBehaviour : StateMachineBehaviour
    {
        [SerializeField] private VariantWeight[] variantWeights;
        List<KeyValuePair<int, float>> kvps;
        /// <summary>
        /// paramId is static, so it is shared by every instance, and the last Awake decides which
        /// parameter all of them write.
        /// </summary>
        static int paramId = 0;
        [SerializeField] private string param = "variant";

        void Awake()
        {
            paramId = Animator.StringToHash(param);
            kvps = new List<KeyValuePair<int, float>>(variantWeights.Length);
            foreach (var weight in variantWeights)
            {
                kvps.Add(new KeyValuePair<int, float>(weight.variant, weight.weight));
            }
        }

        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            if (paramId != 0)
            {
                var variant = kvps.RandomByWeight();
                animator.SetInteger(paramId, variant);
            }
        }
    }
}
