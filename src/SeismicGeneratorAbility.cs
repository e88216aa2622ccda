/*
 * Runs the seismic generator talent. After unlock it places a spawner on the spider, spawns a
 * generator into it, and waits for that generator to be taken before starting the cooldown for the
 * next one. Talent parameters are recomputed in OnParametersChanged and pushed into all live
 * generators. Generators are tracked both as entities and as carried items, and ruin removes them
 * from both lists. When the spider finishes undocking, any generator still inside it is replaced
 * with a fresh one. Dispose removes the spawner and all generators and unsubscribes from the
 * description and the spider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class SeismicGeneratorAbility : TalentContainer, IPlayerAbility, ITickable, IDependenceOnSpider, ICarriedItemsContainer, IDisposable
{
    [Inject]
    private TalentInjector Injector;
    [Inject]
    private InjectedCreatingPrefabsFactory Factory;

    public List<ICarriedItem> CarriedItems { get; private set; }

    private SpiderEntity Spider;
    private SeismicGeneratorDescription Description;

    private List<SeismicGeneratorEntity> SeismicGenerators;

    private Animator Spawner;
    private Transform SpawnPoint => Spider.SeismicGeneratorSpawnPoint;
    private float NextSpawnTime;
    /// <summary>
    /// True while a spawned generator waits in the spawner. Tick spawns nothing while it is set.
    /// </summary>
    private bool SeismicGeneratorIntoSpawner;

    private readonly int Open = Animator.StringToHash("Open");

    private float Cooldown;

    private float SeismicGeneratorRange;
    private float SeismicGeneratorLifetime;
    private float SeismicGeneratorDamage;
    private float SeismicGeneratorWaveCooldown;

    public SeismicGeneratorAbility() : base()
    {
        SeismicGenerators = new List<SeismicGeneratorEntity>(4);
        CarriedItems = new List<ICarriedItem>(4);
    }

    ~SeismicGeneratorAbility()
    {
        Dispose(false);
    }

    /// <summary>
    /// Injected method; it runs OnParametersChanged at once so the values are ready before the
    /// first spawn.
    /// </summary>
    [Inject]
    private void SetDescription(SeismicGeneratorDescription description)
    {
        AbilityDescription = description;
        Description = description;
        Description.OnUnlock += Unlock;
        OnParametersChanged();
    }

    /// <summary>
    /// Unsubscribes first, so later unlock events do nothing. Without a spider or spawn point the
    /// ability disposes itself, which also sets IsUnlocked back to false and keeps Tick idle.
    /// </summary>
    public void Unlock()
    {
        Description.OnUnlock -= Unlock;
        Injector.ImplementContainers(this);

        if (Spider == null || !Spider.SeismicGeneratorSpawnPoint)
        {
            Dispose();
            return;
        }

        Spawner = Factory.Instantiate<Animator>(Description.SeismicGeneratorSpawner, SpawnPoint.position, Quaternion.identity, SpawnPoint);
    }

    public void Tick()
    {
        // Example: with a cooldown of 10 and a take at 20 s, the next spawn happens at 30 s,
        // provided no generator is still waiting in the spawner.
        if (!Description.IsUnlocked || SeismicGeneratorIntoSpawner || Time.timeSinceLevelLoad < NextSpawnTime)
        {
            return;
        }

        Spawn();
    }

    /// <summary>
    /// Opens the spawner animation and creates the generator at the spawn point. The generator's
    /// lifetime count starts only when it is taken from the spawner.
    /// </summary>
    private void Spawn()
    {
        Spawner.SetBool(Open, true);

        SeismicGenerator seismicGeneratorView = Factory.Instantiate<SeismicGenerator>(Description.SeismicGeneratorPrefab, SpawnPoint.position, Quaternion.identity);
        seismicGeneratorView.Init(SpawnPoint, Description);

        SeismicGeneratorEntity seismicGeneratorEntity = new SeismicGeneratorEntity(Description, seismicGeneratorView);
        Factory.Inject(seismicGeneratorEntity);
        seismicGeneratorEntity.SetParams(SeismicGeneratorLifetime, SeismicGeneratorWaveCooldown, SeismicGeneratorRange, SeismicGeneratorDamage);
        seismicGeneratorEntity.OnRuin += OnSeismicGeneratorRuin;
        seismicGeneratorEntity.OnTake += OnSeismicGeneratorTake;

        AddSeismicGenerator(seismicGeneratorEntity);

        SeismicGeneratorIntoSpawner = true;
    }

    private void RemoveSeismicGenerator(SeismicGeneratorEntity seismicGenerator)
    {
        SeismicGenerators.Remove(seismicGenerator);
        CarriedItems.Remove(seismicGenerator);
    }

    private void AddSeismicGenerator(SeismicGeneratorEntity seismicGenerator)
    {
        SeismicGenerators.Add(seismicGenerator);
        CarriedItems.Add(seismicGenerator);
    }

    /// <summary>
    /// Destroys, without effects, every generator still inside the spider, then spawns the same
    /// number of replacements. The i-- keeps the index valid after an item is removed from the list
    /// being walked. Ruin is unsubscribed before Destroy, so the removal happens here and not a
    /// second time through the handler.
    /// </summary>
    private void Respawn()
    {
        int count = 0;

        for (int i = 0; i < SeismicGenerators.Count; i++)
        {
            if (SeismicGenerators[i].IntoTheSpider)
            {
                SeismicGenerators[i].OnRuin -= OnSeismicGeneratorRuin;
                SeismicGenerators[i].Destroy(false);
                RemoveSeismicGenerator(SeismicGenerators[i]);
                i--;
                count++;
            }
        }

        SeismicGeneratorIntoSpawner = false;

        for (int i = 0; i < count; i++)
        {
            Spawn();
        }
    }

    private void OnSeismicGeneratorRuin(SeismicGeneratorEntity entity)
    {
        entity.OnRuin -= OnSeismicGeneratorRuin;
        RemoveSeismicGenerator(entity);
    }

    /// <summary>
    /// Taking a generator closes the spawner and starts the cooldown for the next spawn.
    /// </summary>
    private void OnSeismicGeneratorTake(SeismicGeneratorEntity entity)
    {
        entity.OnTake -= OnSeismicGeneratorTake;
        Spawner.SetBool(Open, false);
        SeismicGeneratorIntoSpawner = false;
        NextSpawnTime = Time.timeSinceLevelLoad + Cooldown;
    }

    /// <summary>
    /// Each value is the description's base adjusted by its talent parameter. Live generators
    /// receive the new values too, and their accumulated lifetime is kept.
    /// </summary>
    protected override void OnParametersChanged()
    {
        Cooldown = ApplyParameter(Description.CooldownParam, Description.Cooldown);

        SeismicGeneratorRange = ApplyParameter(Description.RangeParam, Description.Range);
        SeismicGeneratorLifetime = ApplyParameter(Description.TimeParam, Description.Lifetime);
        SeismicGeneratorDamage = ApplyParameter(Description.DamageParam, Description.Damage);
        SeismicGeneratorWaveCooldown = ApplyParameter(Description.WaveCooldownParam, Description.WaveCooldown);

        for (int i = 0; i < SeismicGenerators.Count; i++)
        {
            SeismicGenerators[i].SetParams (SeismicGeneratorLifetime, SeismicGeneratorWaveCooldown, SeismicGeneratorRange, SeismicGeneratorDamage);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Follows the dispose pattern. The finalizer passes false, so only the spawner and generator
    /// cleanup runs, and the description and spider are left untouched.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();
        if (disposing)
        {
            Description.IsUnlocked = false;
            if (Spider != null)
                Spider.OnUndockingCompleted -= Respawn;
            Description.OnUnlock -= Unlock;
        }
    }

    private void ReleaseUnmanagedResources()
    {
        // Uses Unity's overloaded bool test, so a spawner already destroyed by the engine is
        // skipped.
        if (Spawner)
        {
            UnityEngine.Object.Destroy(Spawner.gameObject);
        }

        foreach (var item in SeismicGenerators)
        {
            item.OnRuin -= OnSeismicGeneratorRuin;
            item.OnTake -= OnSeismicGeneratorTake;
            item.Destroy(false);
        }

        SeismicGenerators.Clear();
        CarriedItems.Clear();
        SeismicGeneratorIntoSpawner = false;
    }

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        Spider.OnUndockingCompleted += Respawn;
    }

    public bool IsLocked { get; set; }
}
