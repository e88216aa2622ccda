// Stand-in for UnityEngine's Time (UnityEngine.CoreModule): only what src/ uses.
// Simulated: every Engine.Step advances the clocks by Engine.FrameDeltaTime (scaled by timeScale).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static float s_TimeScale = 1f;
        internal static float s_LevelLoadTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        // Inside FixedUpdate, time and deltaTime answer the fixed-step values, as in Unity.
        public static float time => s_InFixedStep ? s_FixedTime : s_Time;

        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;

        public static float unscaledTime => s_UnscaledTime;

        public static float unscaledDeltaTime => s_UnscaledDeltaTime;

        public static float fixedTime => s_FixedTime;

        public static float fixedDeltaTime
        {
            get => s_FixedDeltaTime;
            set => s_FixedDeltaTime = value > 0f ? value : s_FixedDeltaTime;
        }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        public static int frameCount => s_FrameCount;

        // Simulated real time: the unscaled clock.
        public static float realtimeSinceStartup => s_UnscaledTime;

        public static float timeSinceLevelLoad => Math.Max(0f, time - s_LevelLoadTime);

        internal static void BeginFrame(float unscaledDelta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = unscaledDelta;
            s_UnscaledTime += unscaledDelta;
            // Unlike Unity, which caps deltaTime at Time.maximumDeltaTime (a third of a second by
            // default), the scaled step here is never capped, so one long frame moves time on by
            // its full length.
            s_DeltaTime = unscaledDelta * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = s_Time;

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = 0f;
            s_FixedTime = s_LevelLoadTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }
    }
}
