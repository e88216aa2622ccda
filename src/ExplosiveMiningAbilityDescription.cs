/*
 * Balance data for the explosive mining relic: tags for cooldown, explosion radius, damage and
 * flight speed, the rocket trigger prefab, the tilemap layers it explodes on, and its sounds and
 * explosion effect.
 */
using Balance;
using Physics;
using UnityEngine;
using UnityEngine.Tilemaps;

public class ExplosiveMiningAbilityDescription : BalanceObject
{
    public ShopRelicElement Relic;
    public TalentParameterTag CooldownTag;
    public TalentParameterTag ExplosionRadiusTag;
    public TalentParameterTag DamageTag;
    public TalentParameterTag Speed;
    public CollisionTriggerBase Rocket;
    public LayerMask TilemapLayerMask;
    public AudioClipContext FlySound;
    
    [Header("Explosion")]
    public FxExplosion ExplosionFx;
    public AudioClipContext ExplosionSound;
}
