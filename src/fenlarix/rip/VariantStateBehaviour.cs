/*
 * On entering the state machine, picks one integer variant by weight and writes it to the animator
 * integer parameter named by param. Weights are used as given, with no padding entry for leaving
 * the parameter unchanged.
 */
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

    public sealed class VariantStateBehaviour : StateMachineBehaviour
    {
        [SerializeField] private VariantWeight[] variantWeights;
        List<KeyValuePair<int, float>> kvps;
        /// <summary>
        /// paramId is per instance, so each behaviour writes the parameter named by its own
        /// param field.
        /// </summary>
        int paramId = 0;
        [SerializeField] private string param = "variant";

        void Awake()
        {
            // Hashing happens once per behaviour instance, before any state machine entry.
            paramId = Animator.StringToHash(param);
            kvps = new List<KeyValuePair<int, float>>(variantWeights.Length);
            foreach (var weight in variantWeights)
            {
                kvps.Add(new KeyValuePair<int, float>(weight.variant, weight.weight));
            }
        }

        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            // A parameter id of 0 leaves the animator untouched.
            if (paramId != 0)
            {
                var variant = kvps.RandomByWeight();
                animator.SetInteger(paramId, variant);
            }
        }
    }
}
