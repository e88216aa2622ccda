// Stand-in for UnityEngine.Audio's AudioMixerGroup (UnityEngine.AudioModule): only what src/ uses.
namespace UnityEngine.Audio
{
    // src/ only hands it to AudioSource.outputAudioMixerGroup.
    public class AudioMixerGroup : Object
    {
    }
}
