/*
 * Declares a callback that receives the Animator and its state info when a state is exited.
 */
using UnityEngine;

public interface IStateMachineExitReceiver
{
	void OnAnimatorExitState(Animator animator, AnimatorStateInfo state);
}
