// Stand-in for UnityEngine's ParticleSystem (UnityEngine.ParticleSystemModule): only what src/ uses.
namespace UnityEngine
{
    // No particles are simulated. It plays from Play until Stop; time is the scaled time played so far.
    // The modules are views on the system, as in Unity: setting a property on a copy changes the system.
    public class ParticleSystem : Component
    {
        private float startLifetime = 5f;
        private float duration = 5f;
        private LayerMask collidesWith = -1;
        private float playedBefore;
        private float playStart;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Grows without limit and ignores duration, unlike Unity, where time stays within the
        /// duration and wraps for a looping system.
        /// </summary>
        public float time => isPlaying ? playedBefore + Time.time - playStart : playedBefore;

        public MainModule main => new MainModule(this);

        public CollisionModule collision => new CollisionModule(this);

        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            playedBefore = 0f;
            playStart = Time.time;
            isPlaying = true;
        }

        public void Stop()
        {
            if (!isPlaying)
            {
                return;
            }
            playedBefore = time;
            isPlaying = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startLifetime
            {
                get => system.startLifetime;
                // Only the constant is kept, unlike Unity, which also keeps the curve's mode and
                // its min, max or curve values.
                set => system.startLifetime = value.constant;
            }

            public float duration
            {
                get => system.duration;
                set => system.duration = value;
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem system;

            internal CollisionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public LayerMask collidesWith
            {
                get => system.collidesWith;
                set => system.collidesWith = value;
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
