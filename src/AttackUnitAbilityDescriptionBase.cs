/*
 * Cooldown gate shared by attack descriptions. Execute passes only for a living owner that has an
 * enemy description, and it records the current time for each owner.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AttackUnitAbilityDescriptionBase<T> : UnitAbilityDescriptionBase<T>
{
    /// <summary>
    /// Last attack time for each owner, so one description instance can keep separate cooldowns for
    /// several units.
    /// </summary>
    private IDictionary<IUnitEntity, float> AttackTime = new Dictionary<IUnitEntity, float>();

    protected override bool Execute(IUnitEntity owner, UnitDescription description, T customObject, AiContext context, string animationTrigger)
    {
        if (!(description is EnemyDescription enemyDescription) || owner == null || owner.IsDead)
        {
            return false;
        }
        // E.g. a last attack at 10 s with a 2 s cooldown rejects calls until Time.time reaches 12.
        if (AttackTime.ContainsKey(owner) && AttackTime[owner] + enemyDescription.CooldownSeconds > Time.time)
        {
            return false;
        }
        if(!AttackTime.ContainsKey(owner))
        {
            AttackTime.Add(owner, 0);
        }

        AttackTime[owner] = Time.time;
        return true;
    }
}
