/*
 * Spawns the given enemy at the owner's position through the injected foe entity. The owner is
 * passed as parent only when the enemy is flagged to be destroyed after its parent's death, and it
 * succeeds when a unit is created.
 */
using System;
using UnityEngine;
using Zenject;

public class CreateEnemyUnitAbilityDescription : UnitAbilityDescriptionBase<EnemyDescription>
{
    [Inject]
    private FoeEntity Foe;

    protected override bool Execute(IUnitEntity owner, UnitDescription description, EnemyDescription customObject, AiContext context, string animationTrigger)
    {
        return Foe.CreateEnemy(customObject, owner.Position, Array.Empty<Vector3>(), (!customObject.IsDeatroyAdterParentDeath) ? null : owner) != null;
    }
}
