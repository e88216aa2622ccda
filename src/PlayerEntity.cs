/*
 * Owns the player's hero unit and a fixed array of ability objects, and passes lifecycle calls,
 * ticks and scene references to each ability that implements the matching interface. Init must run
 * before the hero or the abilities are used. It creates the hero, then wires each ability in array
 * order with a type lookup and the hero, and calls its Initialize. Movement input is connected to
 * the hero only while no owner holds a restriction. Deinit disposes the abilities and clears the
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class PlayerEntity : SessionEntityBase, IFixedTickable
{
    private IMovementInput MovementInput;

    private ISessionFactory<IUnitEntity, UnityEngine.Vector3> PlayerFactory;

    public bool IsInputSubscribed
    {
        get;
        private set;
    }

    public IUnitEntity HeroEntity
    {
        get;
        private set;
    }

    private List<object> Restricted = new();
    private Vector3 SpawnPosition;

    /// <summary>
    /// Array order is the order in which abilities are initialized, ticked and searched, and type
    /// lookups return the first exact match.
    /// </summary>
    private IPlayerAbility[] Abilities = new IPlayerAbility[]
    {
        new BombAbility(),
        new UnitDrillingEntity(),
        new PlayerDraggingWalletEntity(),
        new RocketAbility(),
        new DashDownAbility(),
        new DashUpAbility(),
        new ResourceHooverEntity(),
        new ResourceRadarEntity(),
        new SeismicGeneratorAbility(),
        new HeroDashEntity(),
        new ExplosiveMiningAbility(),
        new ShockWaveAbility(),
        new SeismicGeneratorShopAbility(),
        new DungeonScannerAbility(),
        new TeslaCoilAbility(),
        new CascadingSaluteEntity(),
        new DocStationAbility(),
        new DronesAbility(),
        new MinefieldEntity(),
        new EnergyConnectionAbility(),
        new ReplicatorsAbility(),
    };

    [Inject]
    public PlayerEntity(
        ISessionFactory<IUnitEntity, UnityEngine.Vector3> playerFactory,
        IMovementInput movement,
        InjectedCreatingPrefabsFactory factory)
    {
        PlayerFactory = playerFactory;
        MovementInput = movement;

        SpawnPosition = Vector3.zero;

        // Zenject fills each ability's injected members here, before any Set call or Init reaches
        // them.
        foreach (var item in Abilities)
        {
            factory.Inject(item);
        }
    }

    /// <summary>
    /// SetWorld, SetSpider, SetBoss and SetFoe hand the reference only to abilities that implement
    /// the matching dependency interface, and skip the rest.
    /// </summary>
    public void SetWorld(WorldEntity world)
    {
        foreach (var a in Abilities)
        {
            if (a is IDependenceOnWorld d)
            {
                d.SetWorld(world);
            }
        }
    }

    public void SetSpider(SpiderEntity spider)
    {
        foreach (var a in Abilities)
        {
            if (a is IDependenceOnSpider d)
            {
                d.SetSpider(spider);
            }
        }
    }

    public void SetBoss(BossEntity boss)
    {
        foreach (var a in Abilities)
        {
            if (a is IDependenceOnBoss d)
            {
                d.SetBoss(boss);
            }
        }
    }

    public override void Init(Action callback)
    {
        // The hero has to exist before the loop, because abilities receive it through InjectHero.
        GeneratePlayer();

        foreach (var item in Abilities)
        {
            if (item is IDependenceOnAnotherAbility d1)
            {
                // The lookup compares exact runtime types, so asking for a base class or an
                // interface returns null.
                d1.SetFuncSet((type) => Abilities.FirstOrDefault(ability => ability.GetType() == type));
            }

            if (item is IDependenceOnPlayer d)
            {
                d.InjectHero(this, HeroEntity);
            }

            if (item is IInitializable i)
            {
                // Each ability is initialized right after its own dependencies are set, before
                // later abilities in the array are wired.
                i.Initialize();
            }
        }

        base.Init(callback);
    }

    public override void Deinit(Action callback)
    {
        // Adds the entity itself as a restriction, which detaches input and stops the hero before
        // the abilities are disposed.
        Unsubscribe(this);

        foreach (var item in Abilities)
        {
            if (item is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        Abilities = null;

        base.Deinit(callback);
    }

    /// <summary>
    /// Restricted is a set of owners that are blocking movement, and input is reattached only when
    /// the last of them is removed. If owners A and B both call Unsubscribe, Subscribe(A) leaves B
    /// in the list and movement stays off until Subscribe(B).
    /// </summary>
    public void Subscribe(object owner)
    {
        // A null owner removes nothing, but it can still reattach input when no restrictions
        // remain.
        if (owner != null)
        {
            Restricted.Remove(owner);
        }

        if (Restricted.Count == 0 && !IsInputSubscribed)
        {
            // Move is attached only when input is not already subscribed.
            MovementInput.OnInput += HeroEntity.Move;
            IsInputSubscribed = true;
        }
    }

    public void Unsubscribe(object owner)
    {
        // Null and already-listed owners are ignored, so one Subscribe call from an owner lifts
        // its block no matter how often it called Unsubscribe.
        if (owner is null || Restricted.Contains(owner))
            return;

        Restricted.Add(owner);
        MovementInput.OnInput -= HeroEntity.Move;
        IsInputSubscribed = false;
        HeroEntity.Stop();
    }

    private void GeneratePlayer()
    {
        Vector3 spawnToLoad = SpawnPosition;
        // SpawnPosition is only ever zero, so the hero spawns at x = -2.
        spawnToLoad.x -= 2;
        HeroEntity = PlayerFactory.Create(spawnToLoad);

        // Restricted starts empty, so this first Subscribe connects the input right away.
        Subscribe(this);
    }

    public override void Tick()
    {
        base.Tick();

        HeroEntity.Tick();

        foreach (var item in Abilities)
        {
            if (item is ITickable tickable)
            {
                tickable.Tick();
            }
        }
    }

    /// <summary>
    /// Every shop ability with a matching Id receives the callback, whereas ActivateAbility stops
    /// at the first match.
    /// </summary>
    public void InitAbility(string name, Action<bool> changeCanActivateAbilityState)
    {
        for (int i = 0; i < Abilities.Length; i++)
        {
            if (Abilities[i] is IShopAbility ability && ability.Id == name)
            {
                ability.Init(changeCanActivateAbilityState);
            }
        }
    }

    public float ActivateAbility(string name)
    {
        for (int i = 0; i < Abilities.Length; i++)
        {
            if (Abilities[i] is IShopAbility ability && ability.Id == name)
            {
                return ability.Activate();
            }
        }

        // An Id that matches no shop ability yields 0.
        return 0;
    }

    public void LockAllAbilities(bool isLocked)
    {
        for (int i = 0; i < Abilities.Length; i++)
        {
            Abilities[i].IsLocked = isLocked;
        }
    }

    public void SetFoe(FoeEntity foe)
    {
        for (int i = 0; i < Abilities.Length; i++)
        {
            if (Abilities[i] is IDependenceOnFoe d)
            {
                d.SetFoe(foe);
            }
        }
    }

    public void FixedTick()
    {
        for (int i = 0; i < Abilities.Length; i++)
        {
            if (Abilities[i] is IFixedTickable tickable)
            {
                tickable.FixedTick();
            }
        }
    }

    /// <summary>
    /// Returns default before any abilities exist and after Deinit cleared the array. Like the
    /// lookup in Init, it matches only the exact type T.
    /// </summary>
    public T GetAbility<T>() where T : IPlayerAbility
    {
        if (Abilities == null || Abilities.Length == 0)
            return default;

        var result = Abilities.FirstOrDefault(a => a.GetType() == typeof(T));

        if (result is null)
            return default;

        return (T)result;
    }
}
