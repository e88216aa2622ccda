// Stand-in for UnityEngine's AsyncOperation (UnityEngine.CoreModule): only what src/ uses.
// Scene operations complete at the start of the next frame; a load held by allowSceneActivation = false stays at 0.9.

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public bool allowSceneActivation { get; set; } = true;

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // A scene load that waits for allowSceneActivation.
        internal void Hold() => progress = 0.9f;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
