/*
 * Forwards the stored layer mask and animation trigger to the description object, which carries
 * out the whole ability and is awaited.
 */
using System.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;

public class AttackContactAbility : IUnitAbility
{
    [OdinSerialize] private LayerMask TargetLayerMask;
    [OdinSerialize] private UnitAbilityDescriptionBase<LayerMask> Description;
    [OdinSerialize] private string AnimationTrigger;

    public async Task Execute(AiContext context)
    {
        await Description.Execute(context, TargetLayerMask, AnimationTrigger);
    }
}
