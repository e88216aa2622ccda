/*
 * Raises a serialized UnityEvent when an animator state with the configured tag exits.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventAfterAnimation : MonoBehaviour, IStateMachineExitReceiver
{
    [SerializeField] private string Tag;

    [SerializeField] private UnityEvent OnExit;
    
    /// <summary>
    /// StateMachineBroadcaster calls this for every state exit, and the tag check filters the
    /// states.
    /// </summary>
    public void OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(Tag))
            OnExit.Invoke();
    }
}
