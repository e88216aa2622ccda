/*
 * Fires at a target waypoint by resolving its position and passing it, with the attack trigger, to
 * an injected description.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class ProjectileAbility : IUnitAbility
{
    [Sirenix.Serialization.OdinSerialize]
    private WaypointData TargetPoint;
    [Sirenix.Serialization.OdinSerialize]
    private string AnimationTrigger = "Attack";
    [Sirenix.Serialization.OdinSerialize]
    private UnitAbilityDescriptionBase<Vector3> Description;

    [Inject]
    private void Inject(InjectedCreatingPrefabsFactory factory)
    {
        factory.Inject(Description);
    }

    public async Task Execute(AiContext context)
    {
        await Description.Execute(context, context.GetWaypointPosition(TargetPoint), AnimationTrigger);
    }
}
