/*
 * Balance data for a rocket: the enemy layer, the projectile prefab, audio, talent parameter tags
 * for cooldown, damage, radius and speeds, and a priority list pairing enemy kinds with a far or
 * near preference. CanUse reports whether the relic has a current ability. InCooldown is runtime
 * state held on this object.
 */
using UnityEngine;
using Physics;

public class RocketDescription : Balance.BalanceObject
{
    public LayerMask EnemiesLayer;
    public Rocket Projectile;
    public bool OnlyTarget;
    public float DropForce;
    public RocketPriority[] Priorities;
    public ShopRelicElement Relic;
    
    public bool CanUse => Relic.CurrentAbility;
    public string Id => Relic.Id;
    public bool InCooldown { get; set;}

    public AudioClipContext FlyingRocket;
    public AudioClipContext ExplosionRocket;

    public TalentParameterTag CooldownTag;
    public TalentParameterTag DamageTag;
    public TalentParameterTag ExplosionRadiusTag;
    
    public TalentParameterTag SpeedTag;
    public TalentParameterTag RotateSpeedTag;
    
    
    [System.Serializable]
    public enum DistanceType
    {
        Far,
        Near
    }
    [System.Serializable]
    public class RocketPriority
    {
        public EnemyDescription Enemy;
        public DistanceType Distance;
    }
}
