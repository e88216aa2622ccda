/*
 * An active shock wave ability. Activate plays a sound, creates the trigger and particle on first
 * use, starts the wave routine and returns the cooldown. While the wave lasts, each collider
 * entering the trigger that belongs to one of the foe's enemy AIs takes damage taken from a curve
 * and is stunned. The callback from Init turns activation off during the wave and back on
 * afterwards. Init, SetSpider and SetFoe must run before Activate.
 */
using System.Collections;
using Balance;
using Physics;
using UnityEngine;
using Zenject;
using System.Linq;

public class ShockWaveAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDependenceOnFoe, ICollisionTriggerEnter, IHealthTransmitter
{
    [Inject] private ShockWaveAbilityDescription Description;
    private SpiderEntity Spider;
    private FoeEntity Foe;
    
    private CollisionTriggerBase Trigger;
    private ParticleSystem Particle;

    private System.Action<bool> ChangeCanActivateAbilityState;

    public string Id => Description.Id;

    private float StartWaveTime;
    private float CurrentDamage;

    public float Activate()
    {
        AdvancedAudioManager.Play(Description.WaveAudio);
        StartWaveTime = Time.fixedTime;
        // Particle lifetime, duration and collision layer are set only here, on first activation,
        // from the talent value at that time; later activations reuse the same trigger.
        if (Trigger == null)
        {
            Trigger = Object.Instantiate(Description.ShockViewPrefab, Spider.Position, Quaternion.identity);
            Particle = Trigger.GetComponent<ParticleSystem>();
            Particle.Stop();
            
            float lifeTime = Description.Relic.GetValue(Description.LifeTimeTag);
            var main = Particle.main;
            main.startLifetime = lifeTime;
            main.duration = lifeTime;
            var collision = Particle.collision;
            collision.collidesWith = Description.Layer;
        }

        Particle.Stop();
        CoroutineHelper.LaunchCoroutine(WaveRoutine());
        return Description.Relic.GetValue(Description.CooldownTag);
    }

    private IEnumerator WaveRoutine()
    {
        Trigger.transform.position = Spider.Position;
        Trigger.SetHandlerEnter(this);
        ChangeCanActivateAbilityState.Invoke(false);
        float lifeTime = Description.Relic.GetValue(Description.LifeTimeTag);
        WaitForFixedUpdate awaiting = new WaitForFixedUpdate();
        float minDamage = Description.Relic.GetValue(Description.MinimalDamageTag);
        float maxDamage = Description.Relic.GetValue(Description.MaximalDamageTag);

        Particle.Play();
        
        // Each fixed step samples the curve at normalized time t / lifeTime. For example, min 10,
        // max 30 and a curve value of 0.5 give damage 20.
        for (float t = 0; t < lifeTime; t += Time.fixedDeltaTime)
        {
            CurrentDamage = minDamage + (maxDamage - minDamage) * Description.DamageCurve.Evaluate(t / lifeTime);
            yield return awaiting;
        }
        
        Trigger.RemoveHandlerEnter(this);
        Particle.Stop();
        // The ability is enabled again only if it has not been locked in the meantime.
        ChangeCanActivateAbilityState.Invoke(!IsLocked);
    }

    public void Init(System.Action<bool> changeCanActivateAbilityState)
    {
        ChangeCanActivateAbilityState = changeCanActivateAbilityState;
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    public void SetFoe(FoeEntity foe)
    {
        Foe = foe;
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        EnemyAi ai = null;
        UnitEntity unit = null;

        // The unit comes from a UnitViewCollider, or else from a health receiver handler at the
        // contact position. A hit counts only if that unit matches one of the foe's enemy AIs.
        if (collision.transform.TryGetComponent(out UnitViewCollider view))
        {
            unit = view.Unit.Entity;
        }
        else if(collision.transform.TryGetComponent(out IContactHealthReceiverHandler handler))
        {
            unit = handler.GetReceiver(collision.transform.position) as UnitEntity;
        }

        ai = Foe.EnemyAIs.FirstOrDefault(x => x.Unit == unit);
        
        if (ai != null && unit != null)
        {
            CoroutineHelper.LaunchCoroutine(StunAiRoutine(ai));
            // Damage uses CurrentDamage at the moment of contact, so the hit follows the curve's
            // value at that point in the wave.
            HealthActions.Damage(this, unit, CurrentDamage, unit.Position);
        }
    }

    private IEnumerator StunAiRoutine(EnemyAi ai)
    {
        // A realtime wait keeps the stun length independent of time scale.
        WaitForSecondsRealtime awaiting = new WaitForSecondsRealtime(Description.Relic.GetValue(Description.StunTimeTag));
        ai.PauseExecutingBehaviour(true);
        yield return awaiting;
        ai.PauseExecutingBehaviour(false);
    }

    public string Name => "ShockWaveAbility";

    public TeamTag Team { get; }
    public bool IsLocked { get; set; }
}
