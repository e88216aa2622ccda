/*
 * Sets the serialized trigger on the serialized Animator whenever StartAnimation is called.
 */
using UnityEngine;

public class StartAnimationOnCollision : MonoBehaviour
{
    [SerializeField]
    private string TriggerKey;

    [SerializeField]
    private Animator Animator;

    public void StartAnimation() => Animator.SetTrigger(TriggerKey);
}
