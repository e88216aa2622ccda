/*
 * Launches one projectile along the attack direction. When OnFinishAction is set, it is attached
 * to the projectile together with the params provider; otherwise the projectile gets neither.
 */
using Gameplay.Controllers.AttackProviders;

namespace Turrets.InputActions
{
    public class ThrowProjectile :ITurretInputAction
    {
        public ProjectileDescription Projectile;
        public ITurretInputAction OnFinishAction;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] p)
        {
            var projectile = Projectile.Launch(attackProvider.AttackPoint, attackProvider.AttackDirection, paramsProvider);
            if (OnFinishAction != null)
            {
                projectile.SetParamsProvider(paramsProvider);
                projectile.SetFinishAction(OnFinishAction);
            }
        }
    }
}
