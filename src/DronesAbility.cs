/*
 * Talent-driven ability that owns the drone entities. Injection stores the description and waits
 * for unlock. On unlock it injects talent containers, checks the spider's waypoints and the lock
 * flag, and spawns the first drone. Tick updates drones only while unlocked. Parameter changes
 * recompute cooldown and burst size for all drones, and a drone-quantity parameter adds one drone
 * and is consumed. It also serves as the parameter provider for projectiles.
 */
using System;
using System.Collections.Generic;
using Zenject;

public class DronesAbility : TalentContainer, IPlayerAbility, IDependenceOnSpider, IDisposable, ITickable, IParamsProvider
{
    [Inject] private TalentInjector Injector;
    [Inject] private InjectedCreatingPrefabsFactory Factory;
    private DronesWaypoints DronesWaypoints;
    private SpiderEntity Spider;

    private DronesDescription Description;
    private List<DroneEntity> Drones;
    
    private int BulletsInRow;
    private float AttackCooldown;
    
    public DronesAbility()
    {
        Drones = new List<DroneEntity>(4);
    }

    [Inject]
    private void SetDescription(DronesDescription description)
    {
        AbilityDescription = description;
        this.Description = description;
        
        Description.OnUnlock += Unlock;
        // Computes the starting cooldown and burst size before any drone exists.
        OnParametersChanged();
    }

    public void Unlock()
    {
        // One-shot: unlocking again later does not re-enter.
        Description.OnUnlock -= Unlock;
        Injector.ImplementContainers(this);
        // With no spider waypoints or while locked, Dispose runs, which also clears IsUnlocked.
        if (Spider == null || !Spider.DronesWaypoints || IsLocked)
        {
            Dispose();
            return;
        }

        SpawnDrone();
    }
    
    private void SpawnDrone()
    {
        // Each new drone takes the waypoint path at the current drone count: first 0, then 1; a
        // missing index falls back to 0.
        var position = DronesWaypoints.DronesParent.position;
        var droneEntity = new DroneEntity(Factory.Instantiate<Drone>(Description.DronePrefab, position, 
            UnityEngine.Quaternion.identity, DronesWaypoints.DronesParent), 
            DronesWaypoints.GetWaypointsList(Drones.Count), Description.Priority, Description.Fly, Description.Shot);
        // Injection must come before SetDescription, which subscribes to the injected boss.
        Factory.Inject(droneEntity);
        
        droneEntity.SetParams(BulletsInRow, AttackCooldown, Description.AttackDelayInRow, Description.MaxAttackRange);
        droneEntity.SetDescription(Description.Projectile, this);
        Drones.Add(droneEntity);
    }

    public void Tick()
    {
        if (!Description.IsUnlocked)
        {
            return;
        }
        
        for (int i = 0; i < Drones.Count; i++)
        {
            Drones[i].Update();
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Always destroys all drones. When disposing, it drops the unlock subscription if still locked
    /// and resets IsUnlocked, which raises nothing for false.
    /// </summary>
    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();

        if (disposing)
        {
            if (!Description.IsUnlocked)
            {
                Description.OnUnlock -= Unlock;
            }

            Description.IsUnlocked = false;
        }
    }

    private void ReleaseUnmanagedResources()
    {
        foreach (var drone in Drones)
        {
            drone.Destroy();
        }
        Drones.Clear();
    }

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        DronesWaypoints = Spider.DronesWaypoints;
    }
    
    protected override void OnParametersChanged()
    {
        AttackCooldown = ApplyParameter(Description.CooldownParam, Description.AttackCooldown);
        // Base count plus accumulated bonus, truncated; base 3 with bonus 2.7 gives 5.
        BulletsInRow = Description.BulletsInRow + (int)AccumulateParameter(Description.BulletsQuantityParam);

        for (int i = 0; i < Drones.Count; i++)
        {
            Drones[i].SetParams(BulletsInRow, AttackCooldown, Description.AttackDelayInRow, Description.MaxAttackRange);
        }

        // One drone is spawned per change that carries the tag, and the tag is then removed so it
        // is not counted again.
        if (HasParameter(Description.DroneQuantityParam))
        {
            SpawnDrone();
            RemoveParameter(Description.DroneQuantityParam);
        }
    }

    float IParamsProvider.AccumulateParameter(TalentParameterTag parameter)
    {
        return AccumulateParameter(parameter);
    }

    float IParamsProvider.ApplyParameter(TalentParameterTag parameter, float value)
    {
        return ApplyParameter(parameter, value);
    }

    bool IParamsProvider.HasParameter(TalentParameterTag parameter)
    {
        return HasParameter(parameter);
    }

    /// <summary>
    /// A uniform random value between the spread's x and y is then scaled by the talent parameter.
    /// </summary>
    public virtual float GetDamage(UnityEngine.Vector2 damageSpread, TalentParameterTag tag)
    {
        float damage = UnityEngine.Random.Range(damageSpread.x, damageSpread.y);
        return ApplyParameter(tag, damage);
    }

    public bool IsLocked { get; set; }
}
