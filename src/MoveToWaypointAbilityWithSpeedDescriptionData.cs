/*
 * Steps the owner toward the target by speed units per call, and sets the animation state when a
 * trigger is given.
 */
using UnityEngine;

public class MoveToWaypointAbilityWithSpeedDescriptionData : UnitAbilityDescriptionBase<(UnityEngine.Vector2 pos, float speed)>
{
    protected override bool Execute(IUnitEntity owner, UnitDescription description, (UnityEngine.Vector2 pos, float speed) customObject, AiContext context, string animationTrigger)
    {
        if (!string.IsNullOrEmpty(animationTrigger))
        {
            owner.SetState(animationTrigger);
        }
        // The normalized direction times speed can pass the target: at 0.5 units away with speed 1
        // the unit moves past it. At the target, the zero vector leaves the unit in place.
        owner.Position += (customObject.pos - owner.Position).normalized * customObject.speed;
        return true;
    }
}
