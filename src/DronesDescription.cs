/*
 * Asset data for the drones ability: talent tags, drone prefab, projectile, target priority,
 * sounds, base drone stats, and an unlock flag that raises OnUnlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DronesDescription : AbilityDescription
{
    public TalentParameterTag CooldownParam;
    public TalentParameterTag DroneQuantityParam;
    public TalentParameterTag BulletsQuantityParam;
    
    [Header("Ability")]
    public Drone DronePrefab;
    public ProjectileDescription Projectile;

    public List<EnemyDescription> Priority;
    public AudioClipContext Fly;
    public AudioClipContext Shot;
    public int DronesCount = 1;

    /// <summary>
    /// Not serialized, so unlock state is not saved in the asset.
    /// </summary>
    [NonSerialized]
    private bool Unlock = false;
    /// <summary>
    /// Setting true raises OnUnlock every time, even if already unlocked; false raises nothing.
    /// </summary>
    public override bool IsUnlocked { get => Unlock; set { Unlock = value; if (value) { OnUnlock(); } } }

    [Header("Drone")]
    public float AttackCooldown = 3f;
    public float AttackDelayInRow = .1f;
    public float MaxAttackRange = 64f;
    public int BulletsInRow = 3;

    public event Action OnUnlock = delegate {  };
}
