/*
 * Shake tuning: cooldown between starts, base distance, amplitude curve over time and zoom falloff
 * divisor.
 */
using Balance;
using UnityEngine;

namespace Gameplay.View.Cameras
{
    public class ShakeCameraDescription : BalanceObject
    {
        public float TimeBetweenStartShaking;
        public float AmlitudeDistance;
        public AnimationCurve Amplitide;
        public float Coef = 3;
    }
}
