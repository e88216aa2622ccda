/*
 * An ability whose action stops the unit by moving it with a zero vector.
 */
using UnityEngine;

public class WaitingAbilityDescription : UnitAbilityDescriptionBase<float> {
    protected override bool Execute(IUnitEntity owner, UnitDescription description, float customObject, AiContext context, string animationTrigger) {
        owner.Move(Vector2.zero);
        return true;
    }
}
