/*
 * Shows an explosion at the attack point, with its damage and radius scaled by talent parameters.
 * A chained action then runs with the same arguments if fragmentation is allowed.
 */
using Gameplay.Controllers.AttackProviders;
using UnityEngine;

namespace Turrets.InputActions
{
    public class Explode : ITurretInputAction
    {
        public ExplosionDescription Explosion;
        public TalentParameterTag DamageParam;
        public TalentParameterTag RadiusParam;
        public bool CanFragmentate;
        public TalentParameterTag Fragmentation;
        public ITurretInputAction OnExplodeAction;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] param)
        {
            var damage = paramsProvider.GetDamage(Explosion.Damage, DamageParam);
            var radius = paramsProvider.ApplyParameter(RadiusParam, Explosion.Radius);
            
            Explosion.Show(attackProvider.AttackPoint, damage, radius);
            
            // Both the flag and the talent parameter are required for the chained action, and a
            // null OnExplodeAction is skipped.
            if(CanFragmentate && paramsProvider.HasParameter(Fragmentation))
                OnExplodeAction?.Handle(attackProvider, paramsProvider, param);
        }
    }
}
