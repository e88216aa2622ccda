/*
 * Moves a rigidbody projectile along a velocity, optionally bent by gravity. It damages health
 * receivers its trigger touches until penetration runs out or its lifetime ends. A description's
 * Launch creates it, and SetModifiers sets damage, penetration, gravity and scale. StartFly then
 * sets velocity, delays the sorting-layer change and starts the lifetime countdown. Events from
 * the main trigger go to detonation or TryHit, while events from other triggers go to the HitSmth
 * hook for subclasses. Cancelling the token on destroy stops pending delays from acting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Physics;
using Physics.Triggers;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour, IAttackProvider, ICollisionTriggerEnter, IHealthTransmitter
{
    private const string DelayedSortingLayer = "Fx";
    
    [SerializeField] private Trigger Trigger;
    [SerializeField] private SpriteRenderer View;
    [SerializeField] private float ChangeSortOrderDelay = 0.1f;
    [SerializeField] private bool CanMultipleDamagable;
    [SerializeField] private bool DestructionInAnyCollision;

    [SerializeField] private AudioClipContext OptionalDestroySound;

    public string Name => Description.name;
    public TeamTag Team => Description.Team;

    protected ProjectileDescription Description;
    /// <summary>
    /// Shared by the lifetime and sorting-layer tasks; it is cancelled first in OnDestroy.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource;
    
    private Rigidbody2D Rigidbody;
    
    private IParamsProvider ParamsProvider;

    private ITurretInputAction OnHitAction;
    private ITurretInputAction OnFinishAction;

    public event Action<bool, Projectile> OnHit = (_, _) => { };

    /// <summary>
    /// Holds a velocity, not a unit direction, because StartFly scales it by speed.
    /// </summary>
    private Vector2 FlyDirection;
    public Vector2 AttackDirection => FlyDirection;
    public Vector2 AttackPoint => transform.position;

    protected float Speed;
    private float Damage;
    private float GravityPower;
    
    private int PenetrateCount;
    
    /// <summary>
    /// Set by the first live hit or by a detonation. It blocks later hits unless
    /// CanMultipleDamagable is set, and it blocks a second detonation.
    /// </summary>
    private bool IsHit;

    private bool IsBalistic;

    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody2D>();
        if (Trigger)
        {
            Trigger.SetHandlerEnter(this);
        }
        CancellationTokenSource = new CancellationTokenSource();
        // Subclass setup runs after the main trigger and the token are ready.
        AwakeInternal();
    }

    protected virtual void AwakeInternal()
    {
    }

    protected virtual void OnDestroy()
    {
        CancellationTokenSource.Cancel();
        Dispose();
        if (OptionalDestroySound.Clip)
        {
            AdvancedAudioManager.Play(OptionalDestroySound);
        }
    }
    
    protected virtual void Dispose()
    {
        if (Trigger)
        {
            Trigger.RemoveHandlerEnter(this);
        }
    }

    private void FixedUpdate()
    {
        if (IsBalistic)
        {
            // The gravity vector scaled by GravityPower is subtracted each step. Example: default
            // Gravity (3, 10), power 1 and a 0.02 step remove (0.06, 0.2) per step.
            FlyDirection -= GravityPower * Time.fixedDeltaTime * Description.Gravity;
            UpdateVelocity();
        }

        // Any projectile whose world x goes above zero is removed on the physics step.
        if (transform.position.x > 0)
        {
            Destroy(this.gameObject);
        }
    }

    public void SetModifiers(ProjectileDescription description, float damage, int penetrationCount, float gravityPower = 0, float size = 0)
    {
        Description = description;
        Damage = damage;
        PenetrateCount = penetrationCount;
        GravityPower = gravityPower;
        
        // Ballistic only with non-zero description gravity and a positive power; otherwise the
        // velocity stays as StartFly set it.
        IsBalistic = description.Gravity.sqrMagnitude > 0 && GravityPower > 0;

        if (size > 0)
        {
            // Size multiplies the prefab's scale; zero or less leaves it unchanged.
            transform.localScale *= size;
        }
    }

    public void StartFly(Vector2 direction, float speed)
    {
        FlyDirection = speed * direction.normalized;
        UpdateVelocity();
        ChangeSortOrder();
        DoDestroy();
    }

    /// <summary>
    /// Starts only the lifetime countdown, with no velocity or sort-order change.
    /// </summary>
    public void Show()
    {
        DoDestroy();
    }
    
    public void SetHitAction(ITurretInputAction action)
    {
        OnHitAction = action;
    }
    public void SetFinishAction(ITurretInputAction action)
    {
        OnFinishAction = action;
    }

    public void SetParamsProvider(IParamsProvider paramsProvider)
    {
        ParamsProvider = paramsProvider;
    }

    private void UpdateVelocity()
    {
        transform.right = FlyDirection;
        Rigidbody.velocity = FlyDirection;
    }

    private void UpdateMovingLogic()
    {
        
    }

    private async void ChangeSortOrder()
    {
        await Task.Delay((int)(ChangeSortOrderDelay * 1000));

        if (!CancellationTokenSource.IsCancellationRequested)
        {
            View.sortingLayerName = DelayedSortingLayer;
        }
    }

    private async void DoDestroy()
    {
        // Lifetime is read synchronously when the countdown starts, so ParamsProvider affects it
        // only if set before StartFly or Show.
        float lifetime = Description.GetLifetime(ParamsProvider);
        
        do
        {
            var time = Time.timeSinceLevelLoad;
            await Task.Delay((int)(lifetime * 1000) + 10);
            
            if (CancellationTokenSource.IsCancellationRequested)
            {
                return;
            }
            
            // Task.Delay waits real time while timeSinceLevelLoad follows the time scale, so the
            // loop subtracts the game time that passed and waits again. Example: lifetime 3 at
            // time scale 0.5 passes only 1.5 game seconds in about 3.01 real seconds, leaving 1.5
            // to wait.
            lifetime -= Time.timeSinceLevelLoad - time;
        } while (lifetime > 0);
        
        // The finish action runs only on natural expiry, because cancellation returns earlier.
        OnFinishAction?.Handle(this, ParamsProvider);
        Destroy(gameObject);
    }

    private void Hit(IHealthReceiver health)
    {
        // A target counts only while alive: dead targets neither set IsHit nor use penetration.
        if (!CanMultipleDamagable && IsHit)
        {
            return;
        }
        
        if (health.Health.IsAlive)
        {
            IsHit = true;
            HealthActions.Damage(this, health, Damage, transform.position); 
            OnHitAction?.Handle(this, ParamsProvider, 1);
            // Example: penetration 2 survives the first live hit and is destroyed on the second.
            if (--PenetrateCount <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
    
    /// <summary>
    /// Destroys without dealing damage. The hit action still runs with the same arguments as a
    /// normal hit.
    /// </summary>
    private void Detonate()
    {
        if (IsHit)
        {
            return;
        }
        
        IsHit = true;
        OnHitAction?.Handle(this, ParamsProvider, 1);
        Destroy(gameObject);
    }

    protected virtual void HitSmth(CollisionTriggerBase trigger, Collider2D collision)
    {
        
    }

    private bool TryHit(GameObject collision)
    {
        if (Description.Layer.Contains(collision.layer))
        {
            if (collision.TryGetComponent(out UnitViewCollider unit))
            {
                var health = unit.Unit.Entity;
                if (health != null)
                {
                    Hit(health);
                    // OnHit reports true whenever a receiver was found, even if Hit ignored it. It
                    // reports false for a masked collider without one.
                    OnHit?.Invoke(true, this);
                    return true;
                }
            }

            if (collision.TryGetComponent(out IContactHealthReceiverHandler handler) && handler.GetReceiver(transform.position) is { } receiver)
            {
                Hit(receiver);
                OnHit?.Invoke(true, this);
                return true;
            }
            
            OnHit?.Invoke(false, this);
        }

        // Reached only when no receiver was found, whether the collider is on the mask or not.
        if (DestructionInAnyCollision)
        {
            Destroy(gameObject);
        }
        return false;
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        // Subclasses use this to watch extra triggers; the BFG attack trigger arrives here.
        if (trigger != Trigger)
        {
            HitSmth(trigger, collision);
            return;
        }
        
        // For descriptions that allow it, detonation takes precedence over damage.
        if (Description.CanDetonate && collision.TryGetComponent(out Detonator detonator))
        {
            Detonate();
            return;
        }
        
        TryHit(collision.gameObject);
    }
}
