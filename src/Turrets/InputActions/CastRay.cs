/*
 * Fires a laser whose width, penetration and instant-kill chance grow with the aim value in
 * param[0], up to the maximum in param[1], so callers must pass both values.
 */
using Gameplay.Controllers.AttackProviders;
using UnityEngine;

namespace Turrets.InputActions
{
    public class CastRay : ITurretInputAction
    {
        public LaserDescription Laser;
        public TalentParameterTag DamageParam;
        public TalentParameterTag PenetrationParam;
        public TalentParameterTag InstantKillParam;

        public void Handle(IAttackProvider attackProvider, IParamsProvider paramsProvider, params float[] param)
        {
            var aimValue = param[0];
            var aimValueMax = param[1];
            
            var damage = paramsProvider.GetDamage(Laser.Damage, DamageParam);
            // The aim value is clamped to 0.5..max. For example, Width 2 with max 1.5 gives 1 for
            // aim 0.2 and 3 for aim 3.
            var width = Laser.Width * Mathf.Clamp(aimValue, 0.5f, aimValueMax);
            var penetration = aimValue >= aimValueMax ? 100 : Laser.Penetration + (int)paramsProvider.AccumulateParameter(PenetrationParam);
            // Only at full aim does a kill roll happen, and its chance equals the accumulated
            // parameter. For example, 0.25 succeeds when Random.value is below 0.25.
            var instant = aimValue >= aimValueMax && paramsProvider.AccumulateParameter(InstantKillParam) - Random.value > 0;
            
            Laser.Show(attackProvider.AttackPoint, attackProvider.AttackDirection, damage, width, penetration, instant);
        }
    }
}
