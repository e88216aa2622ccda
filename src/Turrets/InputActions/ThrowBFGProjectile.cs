/*
 * Launches a projectile. When the projectile is a BFGProjectile, its attack delay, lightning
 * radius and damage are set from talent parameters applied to the base values here. A hit action,
 * when set, is attached together with the params provider.
 */
using Gameplay.Controllers.AttackProviders;

namespace Turrets.InputActions
{
    public class ThrowBFGProjectile : ITurretInputAction
    {
        public ProjectileDescription Projectile;
        public TalentParameterTag DamageParam;
        public TalentParameterTag SpeedParam;
        public TalentParameterTag RadiusParam;
        public TalentParameterTag AttackCooldownParam;
        /// <summary>
        /// These are base values before ApplyParameter, and the talent parameters adjust them on
        /// each launch.
        /// </summary>
        public float AttackCooldown = 0.5f;
        public float LightingRadius = 3f;
        public ITurretInputAction OnHitAction;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] p)
        {
            var projectile = Projectile.Launch(attackProvider.AttackPoint, attackProvider.AttackDirection, paramsProvider);

            // Other projectile types launched from this description skip these settings.
            if (projectile is BFGProjectile bfg)
            {
                var damage = paramsProvider.GetDamage(Projectile.Damage, DamageParam);
                bfg.AttackDelay = paramsProvider.ApplyParameter(AttackCooldownParam, AttackCooldown);
                bfg.SetRadius(paramsProvider.ApplyParameter(RadiusParam, LightingRadius));
                bfg.SetDamage(damage);
            }

            if (OnHitAction != null)
            {
                projectile.SetParamsProvider(paramsProvider);
                projectile.SetHitAction(OnHitAction);
            }
        }

    }
}
