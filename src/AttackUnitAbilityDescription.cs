/*
 * Melee attack description. After the base cooldown gate passes, it finds the first contact of the
 * owner whose collider has a contact health receiver handler. It can flip the owner vertically
 * when the owner is above the hit point. It then deals the enemy description's damage for the
 * foe's damage tier, and returns true only when that damage is dealt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using UnityEngine;

[Serializable]
public class AttackUnitAbilityDescription : AttackUnitAbilityDescriptionBase<LayerMask>, IHealthTransmitter
{
    [SerializeField]
    private TeamTag TeamTag;
    [SerializeField]
    private bool CheckReflectY;

    public string Name => "AttackUnitAbilityDescription";

    public TeamTag Team => TeamTag;

    protected override bool Execute(IUnitEntity owner, UnitDescription description, LayerMask customObject, AiContext context, string animationTrigger)
    {
        // The base has already stored the attack time, so a failed victim lookup below still
        // starts the cooldown.
        if (!base.Execute(owner, description, customObject, context, animationTrigger))
        {
            return false;
        }
        // Pairs each contact with its handler and hit position and takes the first pair with a
        // handler; with no match, the default pair has a null key.
        KeyValuePair<IContactHealthReceiverHandler, Vector3> keyValuePair = owner.Contacts.Select((ContactPoint2D x) => new KeyValuePair<IContactHealthReceiverHandler, Vector3>(x.collider.gameObject.GetComponent<IContactHealthReceiverHandler>(), x.GetHitPosition())).FirstOrDefault((KeyValuePair<IContactHealthReceiverHandler, Vector3> x) => x.Key != null);
        // The reflect runs before the null check, so it first confirms that a victim was found.
        if (keyValuePair.Key != null && owner.Position.y > keyValuePair.Value.y && CheckReflectY)
        {
            owner.ReflectY(-1f);
        }
        if (keyValuePair.Key == null)
        {
            Debug.Log("Victim is null");
            return false;
        }
        // The handler chooses the receiver from the hit position, so one handler can route hits to
        // different receivers.
        IHealthReceiver receiver = keyValuePair.Key.GetReceiver(keyValuePair.Value);
        if (receiver == null)
        {
            Debug.Log("Receiver is null");
            return false;
        }
        if (description as EnemyDescription is { } enemyDescription)
        {
            // The tier is clamped into the damage array; e.g. tier 5 with three entries uses
            // Damage[2], and a negative tier uses Damage[0].
            this.Damage(receiver, enemyDescription.Damage[Math.Clamp(context.FoeEntity.DamageTier, 0, enemyDescription.Damage.Length - 1)], keyValuePair.Value);
            return true;
        }
        return false;
    }
}
