/*
 * Launches a spread of projectiles, with the count raised by one talent parameter and the spread
 * angle set by another. Each projectile gets its own random rotation, and no follow-up action is
 * attached.
 */
using Gameplay.Controllers.AttackProviders;
using UnityEngine;

namespace Turrets.InputActions
{
    public class ThrowProjectileAtAngle : ITurretInputAction
    { 
        public ProjectileDescription Projectile;
        public TalentParameterTag QuantityParam;
        public TalentParameterTag ReduceSpreadParam;
        public int Quantity;
        public float MaxAngle;

        public void Handle(IAttackProvider  attackProvider, IParamsProvider paramsProvider, params float[] p)
        {
            var quantity = Quantity + paramsProvider.AccumulateParameter(QuantityParam);
            var angle = paramsProvider.ApplyParameter(ReduceSpreadParam, MaxAngle);

            for (int i = 0; i < quantity; i++)
            {
                // The offset is uniform between -angle and angle; for example, a MaxAngle of 15
                // gives offsets from -15 to 15.
                float randomDir = Random.value * angle*2 - angle;
                var dir = attackProvider.AttackDirection.Rotate(randomDir);
                Projectile.Launch(attackProvider.AttackPoint, dir, paramsProvider);
            }

        }
    }
}
