// Stand-in for UnityEngine's AnimatorStateInfo (UnityEngine.AnimationModule): only what src/ uses.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string tag;

        // Stand-in: whoever raises a state callback builds the state with its tag.
        public AnimatorStateInfo(string tag)
        {
            this.tag = tag;
        }

        public bool IsTag(string tag) => this.tag == tag;
    }
}
