/*
 * Window animation that plays a closing Animator transition and reports completion when a state
 * with the given tag exits. OnClose stores the window's callback and fires a trigger or sets a
 * bool on Key. OnAnimatorExitState then invokes the callback and plays optional audio. Opening has
 * no animation.
 */
using System;
using UnityEngine;
using Windows.Core.Abstractions;
using Zenject;

public class WindowAnimatorAnimation : MonoBehaviour, IWindowAnimation, IStateMachineExitReceiver
{
    [SerializeField] Animator Animator;
    [SerializeField] string Tag;
    [SerializeField] string Key;
    [SerializeField] bool IsBool;
    [SerializeField] bool BoolValue;
    [SerializeField] AudioClipContext OptionalAudioOnStart;
    [SerializeField] AudioClipContext OptionalAudioOnEnd;
    Action OnEndAnimationCallback;
    public void OnOpen()
    {

    }

    public void OnClose(Action endAnimationCallback)
    {
        OnEndAnimationCallback = endAnimationCallback;
        
        // IsBool chooses SetBool with BoolValue instead of SetTrigger.
        if (!IsBool)
        {
            Animator.SetTrigger(Key);
        }
        else
        {
            Animator.SetBool(Key, BoolValue);
        }
        
        if (OptionalAudioOnStart.Clip)
        {
            AdvancedAudioManager.Play(OptionalAudioOnStart);
        }
    }

    public void OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        // Only exits from states tagged Tag finish the close; other exits are ignored.
        if (state.IsTag(Tag))
        {
            OnEndAnimationCallback?.Invoke();
            if (OptionalAudioOnEnd.Clip)
            {
                AdvancedAudioManager.Play(OptionalAudioOnEnd);
            }
        }
    }
}
