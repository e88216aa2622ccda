/*
 * Turns a target GameObject on or off when animator states with chosen tags are entered or exited.
 * Start sets the initial state. After that, each enter or exit callback applies its configured
 * Enable or Disable only when the state's tag matches.
 */
using UnityEngine;
using System;

public class ObjectActiveStateAnimatorHandler : MonoBehaviour , IStateMachineEnterReceiver, IStateMachineExitReceiver
{
    /// <summary>
    /// None leaves the target untouched for that event.
    /// </summary>
    enum State
    {
        None,
        Enable,
        Disable
    }

    [SerializeField] bool IsDisableOnStart;

    [SerializeField] GameObject Target;

    [SerializeField] State OnEnterStateAnimator;

    [SerializeField] State OnExitStateAnimator;

    [SerializeField] string EnterStateAnimationTag;

    [SerializeField] string ExitStateAnimationTag;

    void Start()
    {
        Target.SetActive(!IsDisableOnStart);
    }

    public void OnAnimatorEnterState(Animator animator, AnimatorStateInfo state)
    {
        // An empty tag also switches the handler off, so both the mode and the tag must be set.
        if (OnEnterStateAnimator == State.None ||String.IsNullOrEmpty(EnterStateAnimationTag))
        {
            return;
        }
        
        if (state.IsTag(EnterStateAnimationTag))
        {
            // Enable makes the target active; Disable makes it inactive.
            Target.SetActive(OnEnterStateAnimator == State.Enable);
        }
    }

    public void OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        if (OnExitStateAnimator == State.None ||String.IsNullOrEmpty(ExitStateAnimationTag))
        {
            return;
        }

        if (state.IsTag(ExitStateAnimationTag))
        {
            Target.SetActive(OnExitStateAnimator == State.Enable);
        }
    }

}
