/*
 * Declares a callback that receives the Animator and its state info when a state is entered.
 */
using UnityEngine;

public interface IStateMachineEnterReceiver
{
	void OnAnimatorEnterState(Animator animator, AnimatorStateInfo state);
}
