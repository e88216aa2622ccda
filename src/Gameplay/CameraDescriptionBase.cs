/*
 * Abstract balance data for one camera mode: a target position, speeds, orthographic size,
 * stopping distance and stacking priority.
 */
using Balance;
using UnityEngine;

namespace Gameplay
{
    public abstract class CameraDescriptionBase : BalanceObject
    {
        public abstract Vector2 CameraPosition { get; }
        public float ChangeCameraDataSpeed;
        public float ChangeCameraSizeSpeed = 1;
        public int Size;
        public float StoppingDistance;
        public int Priority = 1;
    }
}
