/*
 * A passive ability driven by Tick. While the spider is immobilized or waiting and the ability is
 * unlocked, every tick tries to start a seismic wave. The wave starts only if the relic has a
 * current ability, no wave is running and the cooldown has passed. The wave plays a particle at
 * the spider, waits for the particle's lifetime, then damages cells within a radius and adds the
 * resources they drop to the level. Activate and Init do nothing.
 */
using System.Collections;
using UnityEngine;
using Math = System.Math;
using Zenject;

public class SeismicGeneratorShopAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDependenceOnWorld, ITickable
{
    [Inject] private SeismicGeneratorShopAbilityDescription Description;
    [Inject] private InjectedCreatingPrefabsFactory Factory;

    private WorldEntity World;
    private SpiderEntity Spider;

    public string Id => Description.Relic.Id;

    private ParticleSystem Particle;

    private bool IsWaving;
    private float LastUsedWaveTime;

    public float Activate()
    {
        return 0;
    }

    public void Init(System.Action<bool> changeCanActivateAbilityState)
    {
    }

    public void SetSpider(SpiderEntity spider)
    {
        this.Spider = spider;
    }
    
    private void OnDockingCompleted()
    {
        if(!Description.Relic.CurrentAbility)
            return;
        if (IsWaving)
            return;
        // The cooldown is measured from the time the wave starts playing. For example, a wave used
        // at 12 s with cooldown 5 blocks new waves until 17 s.
        if (LastUsedWaveTime + Description.Relic.GetValue(Description.CooldownTag) > Time.time)
        {
            return;
        }
        // IsWaving is set before launch and cleared only on completion, so ticking every frame
        // cannot start overlapping waves.
        IsWaving = true;
        CoroutineHelper.LaunchCoroutineWithCompletion(WaveRoutine(), () => IsWaving = false);
    }

    private IEnumerator WaveRoutine()
    {
        // The particle is created once and reused, moving it to the spider on each wave.
        if(!Particle)
            Particle = Factory.Instantiate(Description.Wave, Spider.Position, Quaternion.identity);
        Particle.transform.position = Spider.Position;
        // The routine waits for the particle's constant start lifetime, so damage lands after the
        // visual plays out.
        float lifeTime = Particle.main.startLifetime.constant;
        Particle.Play();
        AdvancedAudioManager.Play(Description.WaveSound);
        LastUsedWaveTime = Time.time;
        yield return new WaitForSeconds(lifeTime);
        Particle.Stop();
        int damage = (int) Description.Relic.GetValue(Description.Damage);

        // The radius talent value is truncated to int before cells are destroyed around the
        // spider.
        var resources = World.CurrentBranch.DestroyPerRadius(out var cells, Spider.Position,
            (int) Description.Relic.GetValue(Description.RadiusTag), false, damage, 0);
        if (resources.Count > 0)
        {
            World.LevelResources.AddRange(resources);
        }
    }

    public void SetWorld(WorldEntity world)
    {
        World = world;
    }

    public void Tick()
    {
        if (Spider is null)
            return;

        if(Spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized ||
           Spider.CurrentStatus == SpiderEntity.SpiderStatus.WaitingInSpider ||
           Spider.CurrentStatus == SpiderEntity.SpiderStatus.Waiting)
        {
            if(!IsLocked)
                OnDockingCompleted();
        }
    }
    public bool IsLocked { get; set; }
}
