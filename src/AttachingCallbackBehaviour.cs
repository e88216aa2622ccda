/*
 * Relays exit events from one docking Animator to two callbacks, chosen by the exited state's tag:
 * "Attach" states fire the attaching callback and "Deattach" states fire the detaching one.
 */
using UnityEngine;
using System;

public class AttachingCallbackBehaviour : MonoBehaviour, IStateMachineExitReceiver
{
    private const string AttachingTag = "Attach";
    private const string DeattachingTag = "Deattach";

    public Action AttachingAnimationCompleted;
    public Action DeattachingAnimationCompleted;

    [SerializeField] private Animator DockingAnimator;

    public void OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        // Exits reported by any other animator, or by a destroyed one, are ignored.
        if (!animator || DockingAnimator != animator)
        {
            return;
        }

        if (state.IsTag(AttachingTag))
        {
            AttachingAnimationCompleted();
        }
        else if (state.IsTag(DeattachingTag))
        {
            DeattachingAnimationCompleted();
        }
    }
}
