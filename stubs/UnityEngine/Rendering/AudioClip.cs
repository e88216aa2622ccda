// Stand-in for UnityEngine's AudioClip (UnityEngine.AudioModule): only what src/ uses.
namespace UnityEngine
{
    // An asset: the host or the data gives its length in seconds; there are no samples.
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
