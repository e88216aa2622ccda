/*
 * Declares a callback that receives the Animator and its state info on a state update.
 */
using UnityEngine;

public interface IStateMachineUpdateReceiver
{
	void OnAnimatorUpdateState(Animator animator, AnimatorStateInfo state);
}
