// Stand-in for UnityEngine's StateMachineBehaviour (UnityEngine.AnimationModule): only what src/ uses.
namespace UnityEngine
{
    // Its callbacks are raised by whoever plays the engine's part (the host, a test).
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
