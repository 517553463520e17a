/*
 * On entering the animator state this behaviour is attached to, writes its serialized
 * stateMachineIndex into the animator's currentSubState integer parameter.
 */
using UnityEngine;

public class CombatStateBehaviour : StateMachineBehaviour
{
	[SerializeField] private int stateMachineIndex = default;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("currentSubState", stateMachineIndex);
	}
}
