/*
 * Configuration asset for the spider vehicle: base stats, docking ranges, sounds, talent and relic
 * tags, mob size tags, relics and view prefabs, read by SpiderEntity.
 */
using UnityEngine;

public class SpiderDescription : AbilityDescription
{
    public Spider Prefab;

    public string Name = "Spider";
    /// <summary>
    /// Starting value for both current and maximum hull health.
    /// </summary>
    public float Health = 100;
    public float MoveSpeed = 5;
    public float SpawnRange = 5;
    /// <summary>
    /// SpiderEntity multiplies this by current speed, e.g. 2 × 5 gives an entrance range of 10.
    /// </summary>
    public float DockingRange = 2;
    /// <summary>
    /// Below this distance to the entrance height, docking skips the approach loop and snaps into
    /// place.
    /// </summary>
    public float DockingRangeInstant = 0.1f;

    [Header("Stats")]
    public SDK.Stat StatDefeat;

    [Header("Sounds")]
    public AudioClipContext Idle;
    public AudioClipContext Docking;
    public AudioClipContext Undocking;
    public AudioClipContext MovingIdle;
    public AudioClipContext MovingStart;
    public AudioClipContext MovingFinish;

    public AudioClipContext ConnectPlayer;
    public AudioClipContext DisconnectPlayer;
    public AudioClipContext DeathSpider;

    public AudioClipContext DashDownPrepare;
    public AudioClipContext DashDownLong;
    public AudioClipContext DashDownEnd;

    public AudioClipContext DashUpPrepare;
    public AudioClipContext DashUpLong;
    public AudioClipContext DashUpEnd;

    public TalentParameterTag AdvancedRepair1Tag;
    public TalentParameterTag AdvancedRepair2Tag;
    public TalentParameterTag HealTag;
    public TalentParameterTag HealingPowerTag;
    public TalentParameterTag HealthTag;
    public TalentParameterTag SpeedTag;
    public TalentParameterTag Distance;
    public TalentParameterTag Time;
    public TalentParameterTag Damage;
    public TalentParameterTag Armor;

    /// <summary>
    /// A blocking small mob takes damage equal to its max health; a large mob takes step damage and
    /// keeps the movement result true while alive.
    /// </summary>
    public MobSizeTag LargeMob;
    public MobSizeTag SmallMob;

    public TeamTag Team;
    public AnimationCurve SpeedCurve;

    public ShopRelicElement[] Relics;
    public ShopRelicElement FasterMovingRelic;

    [Space]
    public LinkView DashLink;
    public HookView HookPrefab;
}
