// Stand-in for UnityEngine's AudioSource (UnityEngine.AudioModule): only what src/ uses.
using UnityEngine.Audio;

namespace UnityEngine
{
    // No sound is made. Play starts the clip on unscaled time; it plays until its length has passed
    // (for ever when looping), Stop, or while paused.
    public class AudioSource : Behaviour
    {
        private AudioClip current;
        private bool started;
        private bool paused;
        private float playedBefore;
        private float resumedAt;

        public AudioClip clip
        {
            get => current;
            set
            {
                if (current == value)
                {
                    return;
                }
                Stop();
                current = value;
            }
        }

        public float volume { get; set; } = 1f;

        public float spatialBlend { get; set; }

        public bool loop { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => started && !paused && (loop || Elapsed < Length);

        // The playback position in the clip, in seconds.
        public float time
        {
            get
            {
                if (!started || Length <= 0f)
                {
                    return 0f;
                }
                return loop ? Elapsed % Length : Mathf.Min(Elapsed, Length);
            }
        }

        private float Length => current != null ? current.length : 0f;

        private float Elapsed => playedBefore + (started && !paused ? Time.unscaledTime - resumedAt : 0f);

        public void Play()
        {
            started = true;
            paused = false;
            playedBefore = 0f;
            resumedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            started = false;
            paused = false;
            playedBefore = 0f;
        }

        public void Pause()
        {
            if (started && !paused)
            {
                playedBefore = Elapsed;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (started && paused)
            {
                paused = false;
                resumedAt = Time.unscaledTime;
            }
        }
    }
}
