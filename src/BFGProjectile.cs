/*
 * Turns a projectile into a zone weapon that repeatedly strikes health receivers inside a second
 * attack trigger. The base class routes enter events from that trigger into HitSmth, which queues
 * the target, and the exit handler removes it again. Each Update walks the queue and handles every
 * target whose next-hit time has passed: it deals damage, draws a short-lived lightning link to
 * the target and moves live targets to the back with a new time. Damage, radius and delay come
 * from SetDamage, SetRadius and AttackDelay.
 */
using System.Collections.Generic;
using System.Threading;
using Physics;
using Physics.Triggers;
using UnityEngine;

public class BFGProjectile : Projectile, ICollisionTriggerExit
{
    [Header("BFG")]
    [SerializeField] private Trigger AttackTrigger;
    [SerializeField] private float BaseLightingRadius = 3f;
    [SerializeField] private float LinkLifetime = 0.3f;
    [SerializeField] private LinkView LightingPrefab;
    [SerializeField] private AudioClipContext LightningClip;
    [SerializeField] private AudioClipContext FlyClip;
    
    /// <summary>
    /// The token handed to the fly-sound playback started in AwakeInternal; it is cancelled in
    /// Dispose.
    /// </summary>
    private CancellationTokenSource IdleToken;
    
    /// <summary>
    /// Damage per strike, kept apart from the base projectile's own damage value.
    /// </summary>
    private float HitDamage;
    public float AttackDelay { get; set; }

    private List<EnemyContainer> EnemiesInRange;

    /// <summary>
    /// Runs from the base Awake once the main trigger and token exist. The attack trigger needs
    /// both enter and exit handlers so the range list can grow and shrink.
    /// </summary>
    protected override void AwakeInternal()
    {
        AttackTrigger.SetHandlerEnter(this);
        AttackTrigger.SetHandlerExit(this);
        AttackTrigger.Collider.enabled = true;
        EnemiesInRange = new List<EnemyContainer>();
        IdleToken = new CancellationTokenSource();
        AdvancedAudioManager.Play(FlyClip, cancellationTokenSource: IdleToken);
    }
    
    /// <summary>
    /// Called from the base OnDestroy. The AttackTrigger check is Unity's destroyed-object test,
    /// since the trigger may already be gone during teardown.
    /// </summary>
    protected override void Dispose()
    {
        base.Dispose();
        if (AttackTrigger)
        {
            AttackTrigger.RemoveHandlerEnter(this);
            AttackTrigger.RemoveHandlerExit(this);
        }

        IdleToken.Cancel();
        EnemiesInRange.Clear();
    }

    private void Update()
    {
        for(int i = 0; i < EnemiesInRange.Count; i++)
        {
            if(EnemiesInRange[i].NextHitTime < Time.timeSinceLevelLoad)
            {
                var enemy = EnemiesInRange[i];
                // EnemyContainer is a struct, so this assignment changes only the local copy.
                // Removing the entry and re-adding the copy is what stores the new time. Example:
                // AttackDelay 0.5 and a hit at 10.0 give NextHitTime 10.5, and the entry moves to
                // the end. Dead targets are not re-added, so they drop out of the list.
                enemy.NextHitTime = Time.timeSinceLevelLoad + AttackDelay;
                
                Hit(enemy.Receiver);
                ShowLighting(enemy.Transform);
                
                // The post-decrement keeps the index on the element that slid into this slot.
                EnemiesInRange.RemoveAt(i--);
                if(enemy.Receiver.Health.IsAlive)
                {
                    EnemiesInRange.Add(enemy);
                }
            }
        }
    }

    /// <summary>
    /// Only a circle attack collider is resized; any other shape keeps its size.
    /// </summary>
    public void SetRadius(float radius)
    {
        if (AttackTrigger.Collider is CircleCollider2D collider)
        {
            collider.radius = radius;
        }
    }

    public void SetDamage(float damage)
    {
        HitDamage = damage;
    }

    protected override void HitSmth(CollisionTriggerBase trigger, Collider2D collision)
    {
        if(AttackTrigger == trigger && TryGetHealthReceiver(collision.gameObject, out var receiver))
        {
            // A NextHitTime of 0 is already in the past, so a newly entered target is struck on
            // the next Update. A receiver reached through two colliders gets two entries.
            EnemiesInRange.Add(new EnemyContainer(collision.transform, receiver, 0));
        }
    }

    /// <summary>
    /// Only colliders on the description's layer mask count. A unit view's entity is tried first,
    /// then a contact handler queried with this projectile's position; false if neither yields a
    /// receiver.
    /// </summary>
    private bool TryGetHealthReceiver(GameObject collision, out IHealthReceiver healthReceiver)
    {
        if (Description.Layer.Contains(collision.layer))
        {
            if (collision.TryGetComponent(out UnitViewCollider unit))
            {
                var health = unit.Unit.Entity;
                if (health != null)
                {
                    healthReceiver = health;
                    return true;
                }
            }

            if (collision.TryGetComponent(out IContactHealthReceiverHandler handler))
            {
                healthReceiver = handler.GetReceiver(transform.position);
                return healthReceiver != null;
            }
        }

        healthReceiver = null;
        return false;
    }

    private void Hit(IHealthReceiver health)
    {
        if (!health.Health.IsAlive)
        {
            return;
        }

        HealthActions.Damage(this, health, HitDamage, transform.position);
    }

    /// <summary>
    /// Spawns a link parented to the projectile that runs from it to the enemy and is destroyed
    /// after LinkLifetime. The lightning sound plays once per strike.
    /// </summary>
    private void ShowLighting(Transform endPoint)
    {
        var lighting = Instantiate(LightingPrefab, transform);
        lighting.Init(transform, endPoint);
        lighting.SetDestroyTimer(LinkLifetime);

        AdvancedAudioManager.Play(LightningClip);
    }

    void ICollisionTriggerExit.OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (AttackTrigger == trigger && TryGetHealthReceiver(collision.gameObject, out var receiver))
        {
            // Removes every entry for this receiver, including duplicates added through other
            // colliders.
            EnemiesInRange.RemoveAll(container => container.Receiver == receiver);
        }
    }

    private struct EnemyContainer
    {
        public Transform Transform;
        public IHealthReceiver Receiver;
        public float NextHitTime;

        public EnemyContainer(Transform transform, IHealthReceiver receiver, float nextHitTime)
        {
            Transform = transform;
            Receiver = receiver;
            NextHitTime = nextHitTime;
        }
    }
}
