/*
 * Writes a configured float parameter to the sibling Animator each time the object is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RainFx : MonoBehaviour
{
    [SerializeField] private string AnimationKey;
    [SerializeField] private float AnimationDelay = 1f;

    /// <summary>
    /// The Animator is fetched lazily, because OnEnable can run before any other setup.
    /// </summary>
    private Animator AnimatorCached;

    private Animator Animator
    {
        get
        {
            if (!AnimatorCached)
                AnimatorCached = GetComponent<Animator>();
            return AnimatorCached;
        }
    }

    void OnEnable()
    {
        Animator.SetFloat(AnimationKey, AnimationDelay);
        // Invoke delays the second write by a random 0 to 1 seconds.
        Invoke(nameof(Init), Random.value);
    }

    private void Init()
    {
        // The same value is written again after that delay.
        Animator.SetFloat(AnimationKey, AnimationDelay);
    }
}
