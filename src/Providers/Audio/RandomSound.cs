/*
 * Audio provider that plays one clip picked at random from SoundClips at the GameObject's
 * position, passing !Is2D to AudioContext.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Providers.Audio
{
    public class RandomSound : IAudioProvider
    {
        public List<AudioClipContext> SoundClips;
        public bool Is2D;

        public void Handle(GameObject gameObject)
        {
            // The upper bound is excluded, so the index is always in range; an empty list gives 0,
            // and SoundClips[0] then throws.
            var randomClip = Random.Range(0, SoundClips.Count);
            
            var context = new AudioContext(gameObject.transform.position, !Is2D, null);

            AdvancedAudioManager.Play(SoundClips[randomClip], context);
        }
    }
}
