/*
 * Launches projectiles evenly spaced around a full turn from the attack direction, with the whole
 * ring rotated by a random start angle. The finish action is attached to each projectile when it
 * is set.
 */
using Gameplay.Controllers.AttackProviders;
using UnityEngine;

namespace Turrets.InputActions
{
    public class ThrowProjectileAtCircle : ITurretInputAction
    { 
        private const float Radial = 360;
        public ProjectileDescription Projectile;
        public TalentParameterTag QuantityParam;
        public int Quantity;
        public ITurretInputAction OnFinishAction;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] p)
        {
            var quantity = Quantity + paramsProvider.AccumulateParameter(QuantityParam);
            // For example, 4 projectiles give a step of 90, and a start of 30 yields 30, 120, 210
            // and 300. A zero count launches nothing, and the float division gives infinity rather
            // than throwing.
            float step = Radial / quantity;
            float rotateStart = Random.value * step;

            for (int i = 0; i < quantity; i++)
            {
                float angle = rotateStart + step*i;
                var dir = attackProvider.AttackDirection.Rotate(angle);
                var projectile = Projectile.Launch(attackProvider.AttackPoint, dir, paramsProvider);
                if(OnFinishAction != null)
                {
                    projectile.SetParamsProvider(paramsProvider);
                    projectile.SetFinishAction(OnFinishAction);
                }
            }

        }
    }
}
