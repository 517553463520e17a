/*
 * Animator state behaviour that, while its state plays outside a transition, checks a list of
 * windows on each update and cross-fades into a target state. A window fires when the looped clip
 * time falls inside its origin range and a bool parameter matches the wanted value. The position
 * within the origin range is mapped proportionally onto the target range, so the target state
 * starts at the matching point of its own clip. Awake prepares the hashed ids of every window
 * before updates read them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransitionWindowStateBehaviour : StateMachineBehaviour
{
    [System.Serializable]
    public sealed class TransitionWindowData 
    {
        public float originWindowNormalizedTimeStart;
        public float originWindowNormalizedTimeEnd = 1;

        public float targetWindowNormalizedTimeStart;
        public float targetWindowNormalizedTimeEnd = 1;

        public float transitionTime = 0.2f;
        public bool normalizedTiming = true;

        public string transitionCondition = "move";
        public bool transitionConditionValue = true;

        [HideInInspector]
        public int transitionConditionId;
        [HideInInspector]
        public int transitionStateId;

        public string transitionStateName;

        /// <summary>
        /// Both ids stay 0 unless transitionStateName is set; the state id and the condition id are
        /// hashed inside that same check.
        /// </summary>
        public void Init()
        {
            if (!string.IsNullOrEmpty(transitionStateName))
            {
                transitionStateId = Animator.StringToHash(transitionStateName);
            }

            if (!string.IsNullOrEmpty(transitionStateName))
            {
                transitionConditionId = Animator.StringToHash(transitionCondition);
            }
        }
    }

    [SerializeField] private List<TransitionWindowData> windows = new List<TransitionWindowData>();

    void Awake()
    {
        foreach (var data in windows)
        {
            data.Init();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Skipping while a transition runs stops a window that is still valid from restarting the
        // cross-fade on every frame.
        if (animator.IsInTransition(layerIndex))
        {
            return;
        }

        foreach (var data in windows)
        {
            // Drops whole loops, so 2.4 becomes 0.4 and each window applies again on every loop.
            var normalizedTime = stateInfo.normalizedTime - (long)stateInfo.normalizedTime;

            var inOriginWindow = normalizedTime >= data.originWindowNormalizedTimeStart && normalizedTime <= data.originWindowNormalizedTimeEnd && data.targetWindowNormalizedTimeStart < data.targetWindowNormalizedTimeEnd;
            var conditionMet = data.transitionConditionValue == animator.GetBool(data.transitionConditionId);
            if (inOriginWindow && conditionMet)
            {
                var transitionTime = normalizedTime - data.originWindowNormalizedTimeStart;
                transitionTime = Mathf.Clamp(transitionTime, 0, 1);
                var originWindowLenght = (data.originWindowNormalizedTimeEnd - data.originWindowNormalizedTimeStart);
                var targetWindowLenght = (data.targetWindowNormalizedTimeEnd - data.targetWindowNormalizedTimeStart);

                // Example: origin 0.2 to 0.6, target 0 to 0.5, time 0.4 gives 0.2 / 0.4 = 0.5,
                // then 0.5 × 0.5 = 0.25 as the target start.
                var transitionTimeNormalized = transitionTime / originWindowLenght;
                var targetTime = transitionTimeNormalized * targetWindowLenght;
                targetTime += data.targetWindowNormalizedTimeStart;

                animator.CrossFade(data.transitionStateId, data.transitionTime, layerIndex, targetTime);
                // The first matching window in list order wins.
                break;
            }
        }
    }
}
