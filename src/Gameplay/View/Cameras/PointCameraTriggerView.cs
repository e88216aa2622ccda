/*
 * Camera zone that aims its description at Point and, when IsNightOnly is set, activates it only
 * at night. Day-cycle events from TimeEntity retry activation when the day ends with a collider
 * still inside. They pop the description once a new day progresses. IsContains remembers presence
 * across these switches.
 */
using UnityEngine;
using Zenject;

namespace Gameplay.View.Cameras
{
    public class PointCameraTriggerView : CameraTriggerViewBase<PointCameraDescription>
    {
        [SerializeField] private Transform Point;
        [SerializeField] private bool IsNightOnly;

        [Inject]
        private TimeEntity Time;

        private bool IsDayStarted = true;

        private void Start()
        {
            if (Time != null)
            {
                Time.OnDayTick += OnStartDay;
                Time.OnDayEnded += OnEndDay;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Time.OnDayTick -= OnStartDay;
            Time.OnDayEnded -= OnEndDay;
        }

        protected override void StartTrigger()
        {
            // Presence is recorded even when the night check blocks activation, so OnEndDay can
            // activate later.
            IsContains = true;
            if (!IsNightOnly || Time.IsNight)
            {
                IsDayStarted = false;
                base.StartTrigger();
            }
        }

        protected override void EndTrigger()
        {
            Exit(true);
        }

        private void Exit(bool isTrigger)
        {
            base.EndTrigger();
            // A day-driven exit keeps IsContains true, unlike a real exit through EndTrigger.
            if (!isTrigger)
                IsContains = true;
        }

        private void OnEndDay(int Obj)
        {
            if (IsContains && IsNightOnly)
                StartTrigger();
        }

        private void OnStartDay(float progress)
        {
            // Skips progress 0, a day start already handled, and zones not limited to night.
            if (progress == 0 || IsDayStarted || !IsNightOnly)
                return;

            IsDayStarted = true;
            Exit(false);
        }

        protected override PointCameraDescription Setting(PointCameraDescription description)
        {
            description.SetHubPoint(Point);
            return description;
        }
    }
}
