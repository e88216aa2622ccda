/*
 * Destroys its own game object when an animator state with the configured tag is entered.
 */
using UnityEngine;

public class DestroyAfterAnimation : MonoBehaviour, IStateMachineEnterReceiver
{
    [SerializeField] private string TagName;
    
    /// <summary>
    /// This is called by StateMachineBroadcaster on state entry.
    /// </summary>
    void IStateMachineEnterReceiver.OnAnimatorEnterState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(TagName))
            Destroy(gameObject);
    }
}
