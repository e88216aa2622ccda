/*
 * Deals one-shot area damage to health receivers that enter a trigger. Its life ends either on a
 * timer or when the animator leaves an Explosion-tagged state. ExplosionDescription instantiates
 * it, then SetModifiers stores the description and sizes a circle collider, and Show starts the
 * timers and the visual effect. Each trigger entry is damaged once, with no team attached. When
 * LifetimeDamageZone is positive, the trigger stops dealing damage after that many seconds.
 */
using System.Threading;
using System.Threading.Tasks;
using Physics;
using Physics.Triggers;
using UnityEngine;

public class Explosion : MonoBehaviour, ICollisionTriggerEnter, IStateMachineExitReceiver
{
    [SerializeField] private Trigger Trigger;
    [SerializeField] private bool DestroyAfterAnimationComplete;
    [SerializeField] private FxExplosion FxExplosion;

    private const string ExplosionTag = "Explosion";
    private ExplosionDescription Description;

    /// <summary>
    /// Cancelled in OnDestroy so the delayed tasks do nothing once the object is gone.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource;
    
    private float Damage;
    
    private float Radius;

    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
        CancellationTokenSource = new CancellationTokenSource();
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        CancellationTokenSource.Cancel();
    }

    public void SetModifiers(ExplosionDescription description, float damage, float radius)
    {
        Description = description;
        Damage = damage;
        Radius = radius;
        if (Trigger.Collider.TryGetComponent(out CircleCollider2D collider))
        {
            collider.radius = Radius;
        }        
    }

    /// <summary>
    /// SetModifiers must run first, since Description is read here. With
    /// DestroyAfterAnimationComplete set, removal is left to OnAnimatorExitState.
    /// </summary>
    public void Show()
    {
        if (!DestroyAfterAnimationComplete)
        {
            DoDestroy();
        }

        // A zero or negative value leaves the damage zone active for the object's whole life.
        if (Description.LifetimeDamageZone > 0)
        {
            HideTriggerZone();
        }

        if (FxExplosion)
        {
            FxExplosion.BlowUp(Radius);
        }
    }

    private async void DoDestroy()
    {
        // Task.Delay counts real milliseconds, so a Lifetime of 1 gives a 1000 ms wait.
        await Task.Delay((int)(Description.Lifetime * 1000));
        
        if (!CancellationTokenSource.IsCancellationRequested)
        {
            Destroy(gameObject);
        }
    }
    
    private async void HideTriggerZone()
    {
        await Task.Delay((int)(Description.LifetimeDamageZone * 1000));
        
        if (!CancellationTokenSource.IsCancellationRequested)
        {
            Trigger.RemoveHandlerEnter(this);
            Trigger.Collider.enabled = false;
        }
    }

    private void Hit(IHealthReceiver health)
    {
        if (health.Health.IsAlive)
        {
            HealthActions.Damage((TeamTag)null, health, Damage, transform.position);
        }
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        // Colliders outside the layer mask are ignored. A unit's entity takes precedence over a
        // contact handler, so each entry deals one hit at most.
        if (!Description.Layer.Contains(collision.gameObject.layer))
        {
            return;
        }

        if (collision.TryGetComponent(out UnitViewCollider unit))
        {
            var health = unit.Unit.Entity;
            if (health != null)
            {
                Hit(health);
                return;
            }
        }
        
        if (collision.TryGetComponent(out IContactHealthReceiverHandler handler) && handler.GetReceiver(transform.position) is { } receiver)
        {
            Hit(receiver);
        }
    }

    void IStateMachineExitReceiver.OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(ExplosionTag))
        {
            Destroy(gameObject);
        }
    }
}
