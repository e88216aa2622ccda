/*
 * Contact self-destruct check. After the cooldown gate passes, it looks for any contact on a layer
 * in the given mask. On a match the owner deals damage equal to its own maximum health to itself,
 * and the method returns true.
 */
using System.Linq;
using Helpers;
using UnityEngine;

public class KamikazeUnityAbilityDescription : AttackUnitAbilityDescriptionBase<LayerMask>, IHealthTransmitter
{
    public string Name => "KamikazeUnityAbilityDescription";

    public TeamTag Team { get; }

    protected override bool Execute(IUnitEntity owner, UnitDescription description, LayerMask customObject, AiContext context, string animationTrigger)
    {
        if (!base.Execute(owner, description, customObject, context, animationTrigger))
        {
            return false;
        }
        for (int num = 0; num < owner.Contacts.Count(); num++)
        {
            // The receiver is the owner itself, not the contacted object, so an owner that is not
            // a health receiver never triggers.
            if (customObject.Contains(owner.Contacts[num].collider.gameObject.layer) && owner is IHealthReceiver receiver)
            {
                this.Damage(receiver, receiver.Health.Max, owner.Position);
                return true;
            }
        }
        return false;
    }
}
