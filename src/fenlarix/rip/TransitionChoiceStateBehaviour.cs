/*
 * On entering the state machine, picks one trigger by weight and sets it on the animator. Chances
 * are treated as parts of 100, and the rest is assigned to key 0, which sets nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class TransitionChance
    {
        public string transition;
        public float chance;
    }

    public sealed class TransitionChoiceStateBehaviour : StateMachineBehaviour
    {
        [SerializeField] private TransitionChance[] transitions;
        List<KeyValuePair<int, float>> kvps;

        void Awake()
        {
            float total = 0f;
            kvps = new List<KeyValuePair<int, float>>(transitions.Length);
            foreach(var transition in transitions)
            {
                total += transition.chance;
                var hash = Animator.StringToHash(transition.transition);
                kvps.Add(new KeyValuePair<int, float>(hash, transition.chance));
            }
            // Example: chances of 30 and 20 leave a weight of 50 on key 0; totals above 100 leave
            // 0.
            kvps.Add(new KeyValuePair<int, float>(0, Mathf.Max(100f - total, 0f)));
        }

        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            var transition = kvps.RandomByWeight();
            if (transition != 0)
            {
                animator.SetTrigger(transition);
            }
        }
    }
}
