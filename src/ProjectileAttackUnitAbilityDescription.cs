/*
 * Enemy ranged attack. Execute launches the projectile from the owner toward the target, with
 * damage chosen by the foe's current damage tier. A trigger callback damages a contact receiver on
 * a hit in the target mask and then destroys the trigger object.
 */
using System;
using System.Collections.Generic;
using Physics;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

public class ProjectileAttackUnitAbilityDescription : AttackUnitAbilityDescriptionBase<Vector3>, ICollisionTriggerEnter, IHealthTransmitter {
    [OdinSerialize] private ProjectileDescription Projectile;

    [OdinSerialize] private LayerMask TargetMask;
    [OdinSerialize] private float Force;

    [Inject] private InjectedCreatingPrefabsFactory Factory;

    protected override bool Execute(IUnitEntity owner, UnitDescription description, Vector3 targetPosition, AiContext context, string animationTrigger) {
        float[] damages = (description as EnemyDescription).Damage;
        // The tier is clamped to the array; for example, tier 5 with three damage values uses
        // index 2.
        Projectile.Launch(owner.Position, (Vector2) targetPosition - owner.Position, damages[Math.Clamp(context.FoeEntity.DamageTier, 0, damages.Length - 1)]);

        if (!string.IsNullOrWhiteSpace(animationTrigger)) {
            owner.SetState(animationTrigger);
        }

        return true;
    }

    private IDictionary<CollisionTriggerBase, float> InstantiateProjectile = new Dictionary<CollisionTriggerBase, float>();
    private bool IsStarted;

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision) {
        // Overlaps outside TargetMask are ignored and leave the trigger in place.
        if (!TargetMask.Contains(collision.gameObject.layer)) {
            return;
        }

        trigger.RemoveHandlerEnter(this);
        float damage = InstantiateProjectile[trigger];
        InstantiateProjectile.Remove(trigger);
        
        if (collision.TryGetComponent<IContactHealthReceiverHandler>(out var damagable)) {
            List<ContactPoint2D> contacts = new List<ContactPoint2D>();
            trigger.Collider.GetContacts(contacts);
            // The first contact point of the trigger's collider picks which receiver on the hit
            // object takes the damage.
            var receiver = damagable.GetReceiver(contacts[0].point);

            // Can be null
            if (receiver != null) {
                HealthActions.Damage(this, receiver, damage, collision.transform.position);
            } else {
                Debug.Log($"Not get receiver from gameObject {collision.name}");
            }
        } else {
            Debug.Log($"Not contains contact receiver on gameObject {collision.name}");
        }

        // The trigger object is destroyed after any masked hit, whether or not damage was dealt.
        Destroy(trigger.gameObject);
    }

    public string Name => nameof(ProjectileAttackUnitAbilityDescription);
    public TeamTag Team => null;
}
