/*
 * An animator state behaviour that forwards state enter and exit calls to the receiver components
 * on the animator's object and its children, such as the Destroy, Event-before and Event-after
 * components.
 */
using UnityEngine;

public class StateMachineBroadcaster : StateMachineBehaviour
{
    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The receivers are looked up anew on every entry, so receivers added at runtime are
        // picked up.
        var components = animator.GetComponentsInChildren<IStateMachineEnterReceiver>();
        foreach (var component in components)
        {
            if(component != null)
                component.OnAnimatorEnterState(animator, stateInfo);
        }

        // The base call runs after all receivers have been notified.
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The exit path mirrors the enter path, using the exit receiver interface.
        var components = animator.GetComponentsInChildren<IStateMachineExitReceiver>();
        foreach (var component in components)
        {
            if(component != null)
                component.OnAnimatorExitState(animator, stateInfo);
        }
        
        base.OnStateExit(animator, stateInfo, layerIndex);
    }
}
