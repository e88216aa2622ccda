// Stand-in for UnityEngine's MonoBehaviour (UnityEngine.CoreModule): only what src/ uses.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; it then resumes from the loop (see Coroutines).
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        // Calls the method by name after `time` seconds of scaled time.
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }
}
