/*
 * Audio provider that plays SoundClip at the GameObject's position, passing !Is2D and a null third
 * argument to AudioContext.
 */
using UnityEngine;

namespace Providers.Audio
{
    public class Sound : IAudioProvider
    {
        public AudioClipContext SoundClip;
        public bool Is2D;

        public void Handle(GameObject gameObject)
        {
            var context = new AudioContext(gameObject.transform.position, !Is2D, null);
            
            AdvancedAudioManager.Play(SoundClip, context);
        }
    }
}
