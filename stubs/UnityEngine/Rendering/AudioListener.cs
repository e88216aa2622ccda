// Stand-in for UnityEngine's AudioListener (UnityEngine.AudioModule): only what src/ uses.
namespace UnityEngine
{
    // src/ only adds it and moves its transform.
    public class AudioListener : Behaviour
    {
    }
}
