/*
 * Runs the dock station ability. After unlock it places a spawner under the spider's spawn point,
 * keeps one station waiting in it, and starts a cooldown each time a station is pushed out. Each
 * station entity reports ruin, take and buff events. Buffs are reference-counted, so the drill
 * damage and hero speed bonus is added once while any station is in range. When the spider
 * finishes undocking, stations still inside it are replaced. Dispose destroys the spawner and the
 * stations and locks the description again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class DocStationAbility : TalentContainer, IPlayerAbility, ITickable, IDependenceOnSpider, ICarriedItemsContainer, IDisposable, IDependenceOnPlayer, IDependenceOnAnotherAbility
{
    [Inject]
    private TalentInjector Injector;

    [Inject]
    private InjectedCreatingPrefabsFactory Factory;

    private IUnitEntity Hero;

    private UnitDrillingEntity Drilling;

    private SpiderEntity Spider;

    private DocStationDescription Description;

    /// <summary>
    /// Mirrored in CarriedItems. AddDocStation and RemoveDocStation keep both lists in step.
    /// </summary>
    private List<DocStationEntity> DocStations;

    private Animator Spawner;

    private float Cooldown;

    private float NextSpawnTime;

    /// <summary>
    /// Number of stations currently reporting the hero in range.
    /// </summary>
    private int BuffStack;

    /// <summary>
    /// True while a spawned station waits in the spawner untaken. Tick spawns nothing while it is
    /// set.
    /// </summary>
    private bool DocStationIntoSpawner;

    private float DocStationRange;

    private float DocStationLifetime;

    private float DocStationSpeed;

    private int DocStationDamage;

    public List<ICarriedItem> CarriedItems { get; private set; }

    private readonly int Open = Animator.StringToHash("Open");

    private Transform SpawnPoint => Spider.DocStantionSpawnPoint;

    public DocStationAbility()
    {
        DocStations = new List<DocStationEntity>(4);
        CarriedItems = new List<ICarriedItem>(4);
    }

    ~DocStationAbility()
    {
        Dispose(false);
    }

    /// <summary>
    /// OnParametersChanged runs here while BuffStack is still zero, so Drilling and Hero are not
    /// touched before they are injected.
    /// </summary>
    [Inject]
    private void SetDescription(DocStationDescription description)
    {
        base.AbilityDescription = description;

        Description = description;

        Description.OnUnlock += Unlock;

        OnParametersChanged();
    }

    public void Unlock()
    {
        // Removes itself first, so a repeated unlock event does not run this body again.
        Description.OnUnlock -= Unlock;

        Injector.ImplementContainers(this);

        // If the carrier or its dock station spawn point is missing, the ability disposes itself,
        // which also sets IsUnlocked back to false.
        if (Spider == null || Spider.DocStantionSpawnPoint == null)
        {
            Dispose();
            return;
        }

        Spawner = Factory.Instantiate<Animator>(Description.DocStationSpawner, SpawnPoint.position, Quaternion.identity, SpawnPoint);
    }

    /// <summary>
    /// Spawns only when the ability is unlocked, no station is waiting, and the cooldown has
    /// passed. Example: with Cooldown 10 and a station taken at 25 s, the next spawn happens on the
    /// first tick at or after 35 s.
    /// </summary>
    public void Tick()
    {
        if (!Description.IsUnlocked || DocStationIntoSpawner || Time.timeSinceLevelLoad < NextSpawnTime)
        {
            return;
        }

        Spawn();
    }

    private void Spawn()
    {
        // Opens the spawner animation. OnDocStationTake closes it again.
        Spawner.SetBool(Open, true);

        var dstView = Factory.Instantiate<DocStation>(Description.DocStationPrefab, SpawnPoint.position, Quaternion.identity);
        dstView.Init(SpawnPoint, Description);

        var dst = new DocStationEntity(dstView);
        Factory.Inject(dst);
        dst.SetParams(DocStationLifetime, DocStationRange);

        dst.OnRuin += OnDocStationRuin;
        dst.OnTake += OnDocStationTake;
        dst.OnBuff += OnDocStationBuff;

        AddDocStation(dst);
        DocStationIntoSpawner = true;
    }

    private void RemoveDocStation(DocStationEntity docStation)
    {
        DocStations.Remove(docStation);
        CarriedItems.Remove(docStation);
    }

    private void AddDocStation(DocStationEntity docStation)
    {
        DocStations.Add(docStation);
        CarriedItems.Add(docStation);
    }

    /// <summary>
    /// Runs when the spider finishes undocking. Each station still inside the spider is destroyed
    /// without FX and replaced, one for one, by a fresh spawn.
    /// </summary>
    private void Respawn()
    {
        var takesCount = 0;
        for (int i = 0; i < DocStations.Count; i++)
        {
            if (DocStations[i].IntoTheSpider)
            {
                // OnRuin is removed before Destroy raises it, so the station leaves the lists only
                // through the explicit RemoveDocStation below.
                DocStations[i].OnRuin -= OnDocStationRuin;
                DocStations[i].Destroy(false);
                RemoveDocStation(DocStations[i]);

                // The removal shifts the next element into index i, so i is stepped back to check
                // that element.
                i--;
                takesCount++;
            }
        }

        // Each Spawn below sets this back to true, so it stays false only when no station was
        // replaced.
        DocStationIntoSpawner = false;

        for (int i = 0; i < takesCount; i++)
        {
            Spawn();
        }
    }

    private void OnDocStationRuin(DocStationEntity entity)
    {
        entity.OnRuin -= OnDocStationRuin;

        RemoveDocStation(entity);
    }

    /// <summary>
    /// Fires once, since it unsubscribes itself. It closes the spawner and starts the cooldown from
    /// this moment.
    /// </summary>
    private void OnDocStationTake(DocStationEntity entity)
    {
        entity.OnTake -= OnDocStationTake;

        Spawner.SetBool(Open, false);

        DocStationIntoSpawner = false;
        NextSpawnTime = Time.timeSinceLevelLoad + Cooldown;
    }

    /// <summary>
    /// Counts stations in range. Example: two stations entering range move BuffStack 0→1, which
    /// adds the bonus, then 1→2, which changes nothing. Leaving moves it 2→1 with no change, then
    /// 1→0, which removes the bonus.
    /// </summary>
    private void OnDocStationBuff(bool state)
    {
        var wasActive = BuffStack > 0;
        BuffStack += state ? 1 : - 1;

        if (!wasActive && BuffStack > 0)
        {
            Drilling.CustomDamageModifier += DocStationDamage;
            Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier + DocStationSpeed);
        }
        else if(wasActive && BuffStack <= 0)
        {
            Drilling.CustomDamageModifier -= DocStationDamage;
            Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier - DocStationSpeed);
        }
    }

    protected override void OnParametersChanged()
    {
        var oldSpeed = DocStationSpeed;
        var oldDamage = DocStationDamage;
        Cooldown = ApplyParameter(Description.CooldownParam, Description.Cooldown);
        DocStationRange = ApplyParameter(Description.SizeParam, Description.Range);
        DocStationLifetime = ApplyParameter(Description.TimeParam, Description.Lifetime);
        DocStationSpeed = ApplyParameter(Description.SpeedParam, Description.SpeedEfficiency);
        // The sum is truncated to an int: DamageEfficiency 0.3 plus an accumulated 2 gives a
        // damage of 2.
        DocStationDamage = (int)(Description.DamageEfficiency + AccumulateParameter(Description.DamageParam));

        // While the bonus is applied, only the difference is added. Raising speed from 0.3 to 0.5
        // adds 0.2 rather than applying the bonus twice.
        if (BuffStack > 0)
        {
            Drilling.CustomDamageModifier += DocStationDamage - oldDamage;
            Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier + DocStationSpeed - oldSpeed);
        }

        for (int i = 0; i < DocStations.Count; i++)
        {
            DocStations[i].SetParams(DocStationLifetime, DocStationRange);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The release step runs on both paths, including the finalizer. Event and flag cleanup happen
    /// only on an explicit Dispose.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();
        if (disposing)
        {
            if (Spider != null)
            {
                Spider.OnUndockingCompleted -= Respawn;
            }
            
            // If the ability was never unlocked, Unlock is still subscribed and is removed here.
            if (!Description.IsUnlocked)
            {
                Description.OnUnlock -= Unlock;
            }

            // Assigning false does not raise OnUnlock, because the setter raises it only for true.
            Description.IsUnlocked = false;
        }
    }

    private void ReleaseUnmanagedResources()
    {
        if(Spawner)
        {
            GameObject.Destroy(Spawner.gameObject);
        }

        // Station handlers are removed before Destroy, so ruin events cannot change DocStations
        // during this foreach.
        foreach(var dst in DocStations)
        {
            dst.OnRuin -= OnDocStationRuin;
            dst.OnTake -= OnDocStationTake;
            dst.Destroy(false);
        }

        DocStations.Clear();
        CarriedItems.Clear();

        DocStationIntoSpawner = false;
    }

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;

        Spider.OnUndockingCompleted += Respawn;
    }

    void IDependenceOnAnotherAbility.SetFuncSet(Func<Type, IPlayerAbility> func)
    {
        Drilling = (UnitDrillingEntity)func(typeof(UnitDrillingEntity));
    }

    void IDependenceOnPlayer.InjectHero(PlayerEntity player, IUnitEntity hero)
    {
        Hero = hero;
    }

    public bool IsLocked { get; set; }
}
