/*
 * Homing rocket: Init drops it with a leftward impulse and waits for that push to die out, after
 * which Tick, called by its owner, steers it toward a target and moves it forward. Targets come
 * from the function passed to Init and are re-queried whenever the current one is gone or dead;
 * the rocket explodes when none is left, when its lifetime runs out, or when a trigger contact
 * resolves to a health receiver. An explosion damages each distinct receiver within the radius
 * once, reports the rocket to the callback and destroys the game object. Tuning values are read
 * from the relic's current tier in the description.
 */
using System.Threading;
using System.Threading.Tasks;
using Physics;
using UnityEngine;

public class Rocket : MonoBehaviour, ICollisionTriggerEnter, IHealthTransmitter
{
    /// <summary>
    /// Seconds of steering the rocket gets once started; Tick counts Lifetime down from it.
    /// </summary>
    private const float MaxLifetime = 8f;
    [SerializeField] 
    private Rigidbody2D Rigidbody;
    [SerializeField] 
    private TeamTag     TeamTag;
    [SerializeField]
    private CollisionTriggerBase Trigger;
    [SerializeField] 
    private float CooldownSpawnTurbo = 0.5f;
    [SerializeField]
    private FxExplosion Explosion;
    [SerializeField]
    private GameObject FxRocketTurbo;
    [SerializeField]
    private Transform TurboSpawnPoint;
    [SerializeField]
    private float TurboLifeTime;

    private System.Func<ITransform> GetEntityFunc;
    private System.Action<Rocket>   OnCollisionCallback;
    
    [SerializeField]
    private AudioClipContext Flying;

    private RocketDescription Description;
    private ITransform        CurrentTarget;
    private CancellationTokenSource Source;
    private Vector3 StartPosition;
    private float   LastSpawnTurbo;
    private float Lifetime;
    /// <summary>
    /// Set at the end of Init; until then Tick does nothing and physics alone moves the rocket.
    /// </summary>
    private bool  isStarted;
    public string Name => "Rocket";

    public TeamTag Team => TeamTag;

    public async void Init(System.Func<ITransform> getEntityFunc, System.Action<Rocket> onCollisionCallback, RocketDescription description)
    {
        Source = new CancellationTokenSource();
        Description = description;
        GetEntityFunc = getEntityFunc;
        OnCollisionCallback = onCollisionCallback;
        Trigger.SetHandlerEnter(this);
        AdvancedAudioManager.Play(Description.FlyingRocket, new AudioContext(), false, Source);
        StartPosition = transform.position;
        LastSpawnTurbo = Time.fixedTime;
        // With the identity rotation RocketAbility spawns it with, this points the rocket along
        // -x, the same way as the impulse below.
        transform.right = -transform.right;
        Rigidbody.AddForce(new Vector2(Description.DropForce * -1, 0), ForceMode2D.Impulse);
        Lifetime = MaxLifetime;
        // The delay lets the physics step apply the impulse; read earlier, velocity.x may still be
        // zero and the wait loop would end at once.
        await Task.Delay(100);
        while (Rigidbody.velocity.x < 0)
        {
            await Task.Yield();
        }
        // Swaps the drop sound for the looping flight sound.
        Source.Cancel();
        Source = new CancellationTokenSource();
        AdvancedAudioManager.Play(Flying, new AudioContext(), true, Source);
        isStarted = true;
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!Description.EnemiesLayer.Contains(collision.gameObject.layer))
        {
            return;
        }

        // On an enemy contact before any target is chosen, one is picked now; no target at all
        // ends the rocket.
        if (CurrentTarget == null)
        {
            CurrentTarget = GetEntityFunc.Invoke();
            if (CurrentTarget == null)
            {
                InternalDestroy(transform.position);
                return;
            }
            
        }

        if (CurrentTarget is ICollision entity)
        {
            // Explodes on the target's own collider, or on any other enemy collider unless
            // OnlyTarget is set, but only when a health receiver can be found for that collider. A
            // target that is not ICollision never causes a contact explosion.
            var isTarget = entity.Collision.Collider == collision;
            var anyCollide = entity.Collision.Collider != collision && !Description.OnlyTarget;
            if ((isTarget | anyCollide) && TryGetReceiver(out var receiver, collision.transform.position, collision))
            {
                Debug.Log(collision.name);
                InternalDestroy(collision.transform.position);
            }
        }
    }

    /// <summary>
    /// Unregistering first stops further trigger calls, the callback lets the owner drop this
    /// rocket from its tick list, and Destroy comes last so position and components are still valid
    /// before it.
    /// </summary>
    private void InternalDestroy(Vector3 position)
    {
        Trigger.RemoveHandlerEnter(this);
        Source.Cancel();
        AdvancedAudioManager.Play(Description.ExplosionRocket, new AudioContext());
        RocketExplosion(position);
        OnCollisionCallback.Invoke(this);
        Destroy(gameObject);
    }

    public void Tick()
    {
        if (!isStarted)
        {
            return;
        }
        // Kinematic from here on, so only the transform updates below move the rocket.
        Rigidbody.isKinematic = true;
        // Spawns a short-lived turbo effect at most once per CooldownSpawnTurbo seconds of fixed
        // time.
        if (LastSpawnTurbo + CooldownSpawnTurbo < Time.fixedTime)
        {
            var turbo = Instantiate(FxRocketTurbo);
            turbo.transform.right = transform.right;
            turbo.transform.position = TurboSpawnPoint.position;
            LastSpawnTurbo = Time.fixedTime;
            Destroy(turbo, TurboLifeTime);
        }
        
        // Re-queries when the target is missing, not a health receiver, or dead.
        if (!(CurrentTarget is IHealthReceiver target) || !target.Health.IsAlive)
        {
            CurrentTarget = GetEntityFunc.Invoke();
            if (CurrentTarget == null)
            {
                InternalDestroy(transform.position);
                return;
            }
        }

        Lifetime -= Time.deltaTime;
        if (Lifetime < 0)
        {
            Log.i("Rocket lifetime is over");
            InternalDestroy(transform.position);
            return;
        }
        var targetTransform = Vector3.zero;
        if (CurrentTarget != null)
        {
            targetTransform = (Vector3)(CurrentTarget.Position - (Vector2) transform.position);
        }
        else
        {
            targetTransform = transform.right;
        }

        // Slerp turns part of the way each call: with rotate speed 5 and a 0.02 s frame, t is 0.1,
        // so the heading covers a tenth of the angle toward the target.
        transform.right = Vector3.Slerp(transform.right, targetTransform, GetValue(Description.RotateSpeedTag) * Time.deltaTime);
        transform.position += transform.right * GetValue(Description.SpeedTag) * Time.deltaTime;
    }

    private void RocketExplosion(Vector2 center)
    {
        // The explosion uses the same enemy layer mask as the contact check.
        var enemies = Physics2D.OverlapCircleAll(center, GetValue(Description.ExplosionRadiusTag), Description.EnemiesLayer);

        var receivers = new System.Collections.Generic.List<IHealthReceiver>();
        for (int i = 0; i < enemies.Length; ++i)
        {
            if (TryGetReceiver(out var receiver, center, enemies[i]))
            {
                // Deduplicates so a unit with several colliders in the circle is damaged once.
                if (receiver != null && !receivers.Contains(receiver))
                {
                    receivers.Add(receiver);
                }
            }
        }

        var explosion = Instantiate(Explosion, center, Quaternion.identity);
        explosion.BlowUp(GetValue(Description.ExplosionRadiusTag));
        Damage(center, receivers.ToArray());
    }

    private void Damage(Vector2 position, params IHealthReceiver[] entities)
    {
        for (var i = 0; i < entities.Length; i++)
        {
            HealthActions.Damage(this, entities[i], GetValue(Description.DamageTag), position);
        }
    }
    
    
    /// <summary>
    /// Reads only the current tier's value for the tag, returning 0 when the tag is absent; unlike
    /// ShopRelicElement.GetValue it never sums tiers.
    /// </summary>
    private float GetValue(TalentParameterTag tag)
    {
        for (var i = 0; i < Description.Relic.CurrentAbility.Params.Count; i++)
        {
            if (Description.Relic.CurrentAbility.Params[i].Param.Parameter == tag)
            {
                return Description.Relic.CurrentAbility.Params[i].Param.Value;
            }
        }

        return 0;
    }
    
    private bool TryGetReceiver(out IHealthReceiver receiver, Vector3 position, Collider2D enemyCollider)
    {
        receiver = null;
        // Lookup order is UnitView on the collider, then on its parent, then a contact handler
        // that picks a receiver by position, then UnitViewCollider; the first match wins.
        if (enemyCollider.TryGetComponent<UnitView>(out var unit))
        {
            receiver = unit.Entity;
        }
        else if (enemyCollider.transform.parent != null && enemyCollider.transform.parent.TryGetComponent<UnitView>(out var unitParent))
        {
            receiver = unitParent.Entity;
        }
        else if (enemyCollider.TryGetComponent<IContactHealthReceiverHandler>(out var view))
        {
            receiver = view.GetReceiver(position);
        }
        else if(enemyCollider.TryGetComponent<UnitViewCollider>(out var colliderView))
        {
            receiver = colliderView.Unit.Entity;
        }
        return receiver != null;
    }
}
