/*
 * Shakes the camera when the spider loses health by animating CameraEntity.AdditivePosition along
 * an amplitude curve. A damage event, taken at most once per TimeBetweenStartShaking, cancels any
 * running shake and starts an async loop that steps in fixedDeltaTime delays. The offset shrinks
 * as the camera zooms out past its starting size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace Gameplay.View.Cameras
{
    public class DamageShakeCameraBehaviour : MonoBehaviour
    {
        [SerializeField] private Camera Camera;
        [SerializeField] private ShakeCameraDescription ShakeDescription;

        [Inject]
        private SpiderEntity Spider;
        [Inject]
        private CameraEntity CameraEntity;
        private CancellationTokenSource Source;

        private float LastStartedShakingTime;
        private float StartSize;

        private void Start()
        {
            Camera = Camera ? Camera : Camera.main;
            Spider.HealthInternal.OnChanged += OnChangeSpiderHealth;
            Source = new();
            // Baseline for zoom scaling. It reads CurrentDescription, so a description must be on
            // the camera stack by Start.
            StartSize = CameraEntity.CurrentDescription.Size;
        }

        private void OnDestroy()
        {
            Spider.HealthInternal.OnChanged -= OnChangeSpiderHealth;
            Source?.Cancel();
        }

        private async void OnChangeSpiderHealth(HealthChangeContext context)
        {
            if (context.Delta >= 0 || LastStartedShakingTime + ShakeDescription.TimeBetweenStartShaking >= Time.time)
                return;
            LastStartedShakingTime = Time.time;
            Source?.Cancel();
            Source = new();
            var token = Source.Token;
            var keyframes = ShakeDescription.Amplitide.keys;
            var fullTime = keyframes[keyframes.Length - 1].time;
            var span = TimeSpan.FromSeconds(Time.fixedDeltaTime);
            // Each axis is -1, 0 or 1 because the int Range excludes 2; a (0, 0) pick gives no
            // visible shake.
            var direction = new Vector2(UnityEngine.Random.Range(-1, 2), UnityEngine.Random.Range(-1, 2));
            for (var t = 0f; t < fullTime && !token.IsCancellationRequested; t += Time.fixedDeltaTime)
            {
                var coef = 1f;
                // Divides by Coef once per whole unit the size exceeds StartSize: with Coef 3 and
                // a size 2.5 above, i runs 0, 1, 2 and coef ends at 1/27.
                for (var i = 0; i < Camera.orthographicSize - StartSize; i++)
                    coef /= ShakeDescription.Coef;
                CameraEntity.AdditivePosition = direction * ShakeDescription.AmlitudeDistance * coef * ShakeDescription.Amplitide.Evaluate(t);
                // Cancellation by a newer shake or by OnDestroy resets the offset to zero and ends
                // the loop.
                try
                {
                    await Task.Delay(span, token);
                }
                catch (TaskCanceledException)
                {
                    CameraEntity.AdditivePosition = Vector3.zero;
                    break;
                }
            }
        }
    }
}
