/*
 * Moves the owner by the full offset to the target position in one call and always reports
 * success.
 */
using UnityEngine;

public class MoveToWaypointAbilityDescriptionData : UnitAbilityDescriptionBase<Vector2>
{
    protected override bool Execute(IUnitEntity owner, UnitDescription description, Vector2 customObject, AiContext context, string animationTrigger)
    {
        owner.Move(customObject - owner.Position);
        return true;
    }
}
