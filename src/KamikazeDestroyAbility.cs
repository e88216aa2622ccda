/*
 * Self-destruct with area damage. For each mask entry it finds colliders within Radius of the unit
 * and damages each one that has a contact health receiver handler or a unit view collider. Damage
 * is the enemy description's value for the foe's damage tier, times the entry's multiplier. A
 * debug circle is drawn and later removed, then the base death sequence runs.
 */
using System;
using Helpers;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class KamikazeDestroyAbility : DestroySelfAbility, IHealthTransmitter
{
    /// <summary>
    /// Pairs a layer mask with a damage multiplier, so different layers inside the same radius can
    /// take different damage.
    /// </summary>
    public class MaskDamage
    {
        public LayerMask Mask;
        [Min(0.01f)]
        public float DamageMultiplier = 1;
    }

    public float Radius;
    public MaskDamage[] Damages;
    
    [Inject]
    private GizmosRender Gizmos;
    

    public override Task Execute(AiContext context)
    {
        float[] damageArray = (context.Description as EnemyDescription).Damage;
        // Each entry queries on its own, so a collider that matches several masks is damaged once
        // for each matching entry.
        for (int i = 0; i < Damages.Length; i++)
        {
            Collider2D[] colliders = Physics2D.OverlapCircleAll(context.Unit.Position, Radius, Damages[i].Mask);
            Gizmos.AddCircle("KamikazeDestroyAbility", context.Unit.Position, Radius, Color.green);
            // Removes the debug circle later through a timer; every entry uses the same key.
            CoroutineHelper.LaunchTimer(5, () =>
            {
                Debug.Log("RemoveCircle");
                Gizmos.RemoveCircle("KamikazeDestroyAbility");
            });
            for (int j = 0; j < colliders.Length; j++)
            {

                if (colliders[j].gameObject.TryGetComponent<IContactHealthReceiverHandler>(out var contact))
                {
                    // E.g. tier 1 with Damage {10, 20} and a multiplier of 1.5 deals 30.
                    this.Damage(contact.GetReceiver(context.Unit.Position), damageArray[Math.Clamp(context.FoeEntity.DamageTier, 0, damageArray.Length - 1)] * Damages[i].DamageMultiplier, context.Unit.Position);
                }
                else
                {
                    // Colliders that have neither component are skipped.
                    if (!colliders[j].gameObject.TryGetComponent<UnitViewCollider>(out var unit))
                    {
                        continue;
                    }
                    this.Damage((IHealthReceiver)unit.Unit.Entity, damageArray[Math.Clamp(context.FoeEntity.DamageTier, 0, damageArray.Length - 1)] * Damages[i].DamageMultiplier, context.Unit.Position);
                }
            }
        }
        // Damage is dealt before the base sequence disables the colliders and destroys the unit.
        return base.Execute(context);
    }

    public string Name => "KamikazeDestroyAbility";

    public TeamTag Team { get; }
}
