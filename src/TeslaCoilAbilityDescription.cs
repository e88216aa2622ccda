/*
 * Balance data for the tesla coil ability: the tags name values read from the relic, while the
 * remaining fields hold fixed values, the link prefab and the target priority.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Balance;

public class TeslaCoilAbilityDescription : BalanceObject
{
    public ShopRelicElement Relic;
    public LinkView Link;
    public TalentParameterTag DamageTag;
    public TalentParameterTag RicochetQuantityTag;
    public TalentParameterTag DistanceTag;
    public TalentParameterTag WorkingTimeTag;
    public TalentParameterTag CooldownTag;
    [FormerlySerializedAs("CooldownBetweenRicochetTag")] public TalentParameterTag CooldownBetweenShotTag;
    /// <summary>
    /// Seconds between jumps within one chain; LinkLifeTime is how long each link lives.
    /// </summary>
    public float CooldownBetweenRicochet = .2f;
    public float LinkLifeTime = .3f;
    public List<EnemyDescription> Priority;
    [Header("Sounds")]
    public AudioClipContext Sound;
}
