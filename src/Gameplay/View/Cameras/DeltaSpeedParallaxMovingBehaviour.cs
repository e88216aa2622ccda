/*
 * Parallax layer that moves vertically by the main camera's per-frame y movement times
 * SpeedMultipler. Start first applies the gap between FirstTargetPosition and the camera, so the
 * layer begins as if the camera had moved from that point.
 */
using UnityEngine;

namespace Gameplay.View.Cameras
{
    public class DeltaSpeedParallaxMovingBehaviour : MonoBehaviour
    {
        [SerializeField] private float SpeedMultipler;
        [SerializeField] private Transform FirstTargetPosition;

        private Vector3 TargetPositionLast;

        private Transform Target;
        private Vector3 TargetPosition => Target.position;

        private void Start()
        {
            TargetPositionLast = FirstTargetPosition.position;
            Target = Camera.main.transform;
            UpdatePosition(TargetPosition - TargetPositionLast);
            TargetPositionLast = TargetPosition;
        }

        private void Update()
        {
            UpdatePosition(TargetPosition - TargetPositionLast);
        }

        private void UpdatePosition(Vector3 delta)
        {
            // x and z are dropped, so only vertical camera motion carries over.
            delta.x = 0;
            delta.z = 0;
            TargetPositionLast = TargetPosition;
            transform.position += delta * SpeedMultipler;
        }
    }
}
