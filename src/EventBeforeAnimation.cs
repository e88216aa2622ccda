/*
 * Raises a serialized UnityEvent when an animator state with the configured tag is entered.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventBeforeAnimation : MonoBehaviour, IStateMachineEnterReceiver
{
    [SerializeField] private string Tag;

    [SerializeField] private UnityEvent OnEnter;
    
    /// <summary>
    /// StateMachineBroadcaster calls this for every state entry, and the tag check filters the
    /// states.
    /// </summary>
    public void OnAnimatorEnterState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(Tag))
            OnEnter.Invoke();
    }
}
