/*
 * Holds injected camera and turret entity references and defines no methods.
 */
using UnityEngine;
using Zenject;

namespace Gameplay.View.Cameras
{
    public class TurretCameraPoint : MonoBehaviour
    {
        [Inject] private CameraEntity CameraEntity;
        [Inject] private TurretEntity Turret;
    }
}
