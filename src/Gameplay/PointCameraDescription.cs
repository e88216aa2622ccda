/*
 * Aims the camera at the hub transform given to SetHubPoint plus a local offset, so a hub must be
 * set before CameraPosition is read.
 */
using UnityEngine;

namespace Gameplay
{
    public class PointCameraDescription : CameraDescriptionBase
    {
        [SerializeField] private Vector2 CameraLocalPosition;

        private Transform CurrentHub;

        public override Vector2 CameraPosition => CurrentHub.position + (Vector3)CameraLocalPosition;

        public void SetHubPoint(Transform point)
        {
            CurrentHub = point;
        }
    }
}
