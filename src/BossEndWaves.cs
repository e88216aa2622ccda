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
    
    [NonSerialized]
    public bool IsSpawned;

    [NonSerialized]
    public bool IsCanSpawning;

    [SerializeField] private float HealthForBoss = 0.15f;

    private void Start()
    {
        Spider.Health.OnChanged += OnDeathSpider;
    }

    /// <summary>
    /// Spawns the boss once when health falls to HealthForBoss of Max or below (0.15 means 15 units
    /// of 100), and only after spawning has been allowed.
    /// </summary>
    private void OnDeathSpider(HealthChangeContext Obj)
    {
        if (Spider.Health.Current / Spider.Health.Max <= HealthForBoss && IsCanSpawning && !IsSpawned)
        {
            // Keeps the spider alive while the boss appears.
            Spider.Health.IsImmortal = true;
            IsSpawned = true;
            OnDayStarted();
        }
    }

    private void Update()
    {
        // Also spawns as soon as spawning is allowed and no foe wave is active.
        if (IsCanSpawning && !IsSpawned && !Foe.WaveSpawned)
        {
            IsSpawned = true;
            OnDayStarted();
        }
    }

    private void OnDestroy()
    {
        Spider.Health.OnChanged -= OnDeathSpider;
    }
    
    private void OnDayStarted()
    {
        Spider.IsShowingDeathScreen = false;
        // Unsubscribes so that later health changes cannot spawn another boss.
        Spider.Health.OnChanged -= OnDeathSpider;
        SpawnBossInternal();
    }

    public void SpawnBossInternal()
    {
        // The tentacle appears 50 units to the left of the spider.
        Factory.Instantiate(BossTentacle, Spider.Position + Vector2.left * 50f, Quaternion.identity, null);
    }
}
