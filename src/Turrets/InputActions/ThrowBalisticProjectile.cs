/*
 * Launches one projectile and passes the aim value from param[0] to Launch, so callers must pass
 * at least one value. A hit action, when set, is attached along with the params provider.
 */
using Gameplay.Controllers.AttackProviders;

namespace Turrets.InputActions
{
    public class ThrowBalisticProjectile : ITurretInputAction
    {
        public ProjectileDescription Projectile;
        public ITurretInputAction OnHitAction;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] param)
        {
            var aimValue = param[0];
            
            var projectile = Projectile.Launch(attackProvider.AttackPoint, attackProvider.AttackDirection, paramsProvider, aimValue);

            if (OnHitAction != null)
            {
                projectile.SetParamsProvider(paramsProvider);
                projectile.SetHitAction(OnHitAction);
            }
        }
    }
}
