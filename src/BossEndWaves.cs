/*
 * Spawns one extra boss tentacle once spawning is allowed from outside, either when no foe wave
 * remains spawned or when the spider's health falls to a set fraction. IsSpawned keeps this to a
 * single spawn. The tentacle uses the boss's last phase, and each hit plays the shot sound and
 * deals that phase's damage to the spider.
 */
using System;
using UnityEngine;
using Zenject;

public class BossEndWaves : MonoBehaviour
{
    [SerializeField]
    private BossAttackTentacleView BossTentacle;
    
    [Inject]
    private InjectedCreatingPrefabsFactory Factory;
    
    [Inject]
    private SpiderEntity Spider;

    [Inject]
    private FoeEntity Foe;

    [Inject]
    private BossDescription Boss;
    
    [NonSerialized]
    public bool IsSpawned;

    [NonSerialized]
    public bool IsCanSpawning;

    /// <summary>
    /// Health fraction: with 0.15 and a maximum of 200, a current value of 30 or less triggers the
    /// spawn.
    /// </summary>
    [SerializeField] private float HealthForBoss = 0.15f;

    private void Start()
    {
        Spider.HealthInternal.OnChanged += OnDeathSpider;
    }

    private void OnDeathSpider(HealthChangeContext Obj)
    {
        if (Spider.Health.Current / Spider.Health.Max <= HealthForBoss && IsCanSpawning && !IsSpawned)
        {
            // The spider is marked immortal before the tentacle appears.
            Spider.Health.IsImmortal = true;
            IsSpawned = true;
            OnDayStarted();
        }
    }

    private void Update()
    {
        // Once IsCanSpawning is true and no wave is spawned, the spawn happens on the next frame.
        if (IsCanSpawning && !IsSpawned && !Foe.WaveSpawned)
        {
            IsSpawned = true;
            OnDayStarted();
        }
    }

    private void OnDestroy()
    {
        Spider.HealthInternal.OnChanged -= OnDeathSpider;
    }
    
    private void OnDayStarted()
    {
        Spider.IsShowingDeathScreen = false;
        // Unsubscribed so that later health changes no longer reach this handler.
        Spider.HealthInternal.OnChanged -= OnDeathSpider;
        SpawnBossInternal();
    }

    public void SpawnBossInternal()
    {
        // The tentacle appears 50 units to the left of the spider and strikes it as in the boss's
        // last phase.
        BossAttackTentacleView tentacle = Factory.Instantiate(BossTentacle, Spider.Position + Vector2.left * 50f, Quaternion.identity, null);
        BossDescription.BossPhase phase = Boss.Phases[Boss.Phases.Length - 1];
        tentacle.Init(Boss.SpiderLayerMask, () =>
        {
            AdvancedAudioManager.Play(Boss.Shot, default, false);
            HealthActions.Damage((TeamTag)null, Spider, phase.Damage, Spider.Position);
        }, Spider, Boss.AttetionZonePrefab);
        tentacle.StartPhase(phase);
    }
}
