/*
 * Player-activated ability that launches a homing Rocket from the spider at a chosen enemy or boss
 * point and keeps it running. Activate spawns the rocket through the factory, hands it GetEntity
 * for retargeting and OnRocketTargetCollision for removal, and starts the cooldown; Tick counts
 * the cooldown down, reports whether the ability can be used, and ticks every live rocket. The
 * cooldown flag is mirrored on the description, which Inject and Init reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class RocketAbility : IPlayerAbility, IShopAbility, ITickable, IDependenceOnFoe, IDependenceOnSpider, IDependenceOnBoss
{
    private FoeEntity Foe;

    private RocketDescription Description;
    private InjectedCreatingPrefabsFactory Factory;
    private SpiderEntity Spider;
    private BossEntity Boss;
    
    private float CooldownTime;
    private Action<bool> ChangeActivateStateCallback;
    /// <summary>
    /// Live rockets; each removes itself through OnRocketTargetCollision when it explodes.
    /// </summary>
    private IList<Rocket> Rockets = new List<Rocket>();
    
    public bool InCooldown { get => CooldownTime > 0; }

    /// <summary>
    /// Usable only with the player attached to the spider, enemies present or a boss spawned, and
    /// the ability not locked.
    /// </summary>
    private bool IsCanUse => Spider != null &&
                             Spider.IsPlayerAttached && 
                             ((Foe != null && Foe.EnemyEntities.Count > 0) || (Boss != null && Boss.IsSpawned)) && 
                             !IsLocked;

    [Inject]
    private void Inject(RocketDescription description, InjectedCreatingPrefabsFactory factory)
    {
        Description = description;
        Description.InCooldown = false;
        Factory = factory;
    }

    public string Id => Description.Id;
    
    public float Activate()
    {
        if (Description.CanUse == false)
        {
            return 0;
        }
        
        // No target means no launch and no cooldown.
        if (GetEntity() == null)
        {
            return 0;
        }

        var rocket = Factory.Instantiate<Rocket>(Description.Projectile, Spider.Position, Quaternion.identity);
        Rockets.Add(rocket);
        rocket.Init(GetEntity, OnRocketTargetCollision, Description);
        CooldownTime = GetValue(Description.CooldownTag);
        Description.InCooldown = true;
        return GetValue(Description.CooldownTag);
    }

    void OnRocketTargetCollision(Rocket Obj)
    {
        Rockets.Remove(Obj);
    }
    
    public void Init(Action<bool> changeCanActivateAbilityState)
    {
        ChangeActivateStateCallback = changeCanActivateAbilityState;
        Description.InCooldown = false;
    }
    private ITransform GetEntity()
    {
        // A spawned boss with damageable points takes precedence; a point is picked at random on
        // each call, so retargeting can switch points.
        if (Boss != null && Boss.IsSpawned && Boss.DamagablePoints is { Length: not 0 } damagablePoints)
        {
            return damagablePoints[UnityEngine.Random.Range(0, damagablePoints.Length)];
        }

        var enemies = new List<IUnitEntity>();
        // Priorities are tried in order; the first entry with any matching enemy AI decides the
        // target, sorted by distance to the spider.
        for (int i = 0; i < Description.Priorities.Length; ++i)
        {
            // Far (0) sorts the farthest enemy first, Near the nearest.
            int divider = (int)Description.Priorities[i].Distance == 0 ? 1 : -1;
            for (int j = 0; j < Foe.EnemyAIs.Count; ++j) 
                if (Foe.EnemyAIs[j].CheckDescription(Description.Priorities[i].Enemy))
                    enemies.Add(Foe.EnemyAIs[j].Unit);
            
            if (enemies.Count != 0 && enemies.Count >= 1)
            {
                if (enemies.Count > 1)
                {
                    enemies.Sort((IUnitEntity first, IUnitEntity second) =>
                        {
                            if (Vector2.Distance(first.Position, Spider.Position) >
                                Vector2.Distance(second.Position, Spider.Position))
                            {
                                return -divider;
                            }
                            else
                            {
                                // Equal distances compare as 0, leaving their order to the sort.
                                return Vector2.Distance(first.Position, Spider.Position) <
                                       Vector2.Distance(second.Position, Spider.Position)	? divider : 0;
                            }
                        });
                }

                return enemies[0];
            }
        }

        // With no priority match, falls back to the first enemy entity, or null when there are
        // none.
        return Foe.EnemyEntities.Count > 0 ? Foe.EnemyEntities[0] : null;
    }

    public void Tick()
    {
        if (InCooldown) 
        {
            // Example: a cooldown of 3 set in Activate reaches zero after about 3 seconds of
            // frames, then is clamped to 0 and the description flag cleared.
            CooldownTime -= Time.deltaTime;

            if (!InCooldown)
            {
                CooldownTime = 0;
                Description.InCooldown = false;
            }
        }
        // Reported on every tick, not only when the state changes.
        ChangeActivateStateCallback?.Invoke(IsCanUse);
        for(int i = 0; i < Rockets.Count; ++i)
        {
            // Rockets move and retarget only when this loop ticks them.
            Rockets[i].Tick();
        }

    }
    

    public void SetFoe(FoeEntity foe)
    {
        Foe = foe;
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    /// <summary>
    /// Same lookup as Rocket.GetValue: the current tier's value for the tag, or 0.
    /// </summary>
    public float GetValue(TalentParameterTag tag)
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

    public void SetBoss(BossEntity boss) => 
        Boss = boss;

    public bool IsLocked { get; set; }
}
