/*
 * Owns a session's enemies. It creates each enemy with its AI, ticks the AIs, tracks parent-child
 * links and waypoints, and ends a wave when the last enemy is removed. The first spawn of a wave
 * sets WaveSpawned and starts the distance worker. Deaths come back through Health.OnDeath into
 * RemoveEnemy, which cascades to children and, once the list is empty, advances the day through
 * TimeEntity. Tick raises the damage tier over time, kills enemies past a fixed x threshold, and
 * clears the wave when the worker flags it as defeated. HealthActions wraps kills, damage and
 * heals as HealthChangeContext changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class FoeEntity : SessionEntityBase, IDayNotifier, IDisposable {
    /// <summary>
    /// Enemies with x above this count as stacked and are killed by TryKillStackedEnemy.
    /// </summary>
    private const float StackedEnemyPositionX = -0.2f;
    /// <summary>
    /// Seconds between stacked-enemy sweeps, measured on Time.timeSinceLevelLoad.
    /// </summary>
    private const float KillStackedCooldown = 5f;

    private EnemyFactory EnemyFactory;
    private EnemyWaveSettings EnemyWaveSettings;
    private WorldEntity WorldEntity;
    private TimeEntity TimeEntity;
    private InjectedCreatingPrefabsFactory Factory;

    /// <summary>
    /// Passed to wave handlers and cancelled in Deinit. It is separate from WorkerTokenSource,
    /// which is cancelled when a wave ends.
    /// </summary>
    private CancellationTokenSource Token;

    private float TimeToKillStackedEnemy;

    public bool IsSilent;

    public event Action<bool> OnWaveSpawned;
    public bool SkipWaves { get; set; }
    public bool HasEnemy => EnemyEntities.Count > 0;
    public System.Collections.Generic.List<UnitEntity> EnemyEntities { get; private set; }
    public System.Collections.Generic.List<EnemyAi> EnemyAIs { get; private set; }

    /// <summary>
    /// Builds a new list on every read, keeping only the wall's spawn points strictly between its
    /// minimum and maximum heights.
    /// </summary>
    public System.Collections.Generic.List<EnemySpawnPoint> EnemySpawnPoints {
        get {
            List<EnemySpawnPoint> enemySpawnPoints = new List<EnemySpawnPoint>();

            for (int i = 0; i < WorldEntity.Wall.EnemySpawnPoints.Count; i++) {
                if (WorldEntity.Wall.EnemySpawnPoints[i].transform.position.y < WorldEntity.Wall.MaxHeightWall && WorldEntity.Wall.EnemySpawnPoints[i].transform.position.y > WorldEntity.Wall.MinHeightWall) {
                    enemySpawnPoints.Add(WorldEntity.Wall.EnemySpawnPoints[i]);
                }
            }

            return enemySpawnPoints;
        }
    }

    /// <summary>
    /// Shared list of the wall's waypoints, added once the wall exists, plus those of each live
    /// enemy. AiContext searches it by point data.
    /// </summary>
    public List<Waypoint> EnemyWaypoints => Waypoints;
    private List<Waypoint> Waypoints = new List<Waypoint>();
    private PlayerEntity Player;

    private bool IsTimeToKillStackedEnemy => Time.timeSinceLevelLoad > TimeToKillStackedEnemy;
    public bool WaveSpawned { get; set; } = false;

    /// <summary>
    /// Starts at 0, rises by one every SecondsForEvolutionTier of wave time, and resets when a wave
    /// ends. Damage arrays are indexed by it.
    /// </summary>
    public int DamageTier { get; private set; } = 0;

    private CancellationTokenSource WorkerTokenSource;
    public bool CanSpawning { get; set; } = true;

    public float SpawnWaveTime { get; private set; }
    /// <summary>
    /// Extra wait in seconds before an emptied wave ends; each CreateEnemy resets it to zero.
    /// </summary>
    public float AwaitedSpawnWaveTime { get; set; }
    private bool IsWaveDefeat;

    [Inject]
    public FoeEntity(EnemyWaveSettings settings, WorldEntity world, TimeEntity time, InjectedCreatingPrefabsFactory factory, PlayerEntity player) {
        // Registers with the player before any field is set.
        player.SetFoe(this);
        this.WorldEntity = world;
        this.TimeEntity = time;
        this.EnemyWaveSettings = settings;
        this.Factory = factory;
        this.EnemyFactory = new EnemyFactory(factory);
        EnemyAIs = new List<EnemyAi>();
        EnemyEntities = new List<UnitEntity>();
        this.Token = new CancellationTokenSource();
        world.Wall.OnWallCreated += OnWallCreated;
        this.Player = player;
    }

    private IDictionary<IUnitEntity, List<IUnitEntity>> Childs = new Dictionary<IUnitEntity, List<IUnitEntity>>();

    private void OnWallCreated() {
        // Unsubscribing first means the wall's waypoints are added only once.
        this.WorldEntity.Wall.OnWallCreated -= this.OnWallCreated;

        Waypoints.AddRange(this.WorldEntity.Wall.EnemyWaypoints);
    }

    private void OnChangeGameZone() {
        // Iterates a copy because RemoveEnemy removes from EnemyEntities.
        foreach (UnitEntity enemy in new List<UnitEntity>(this.EnemyEntities)) {
            RemoveEnemy(enemy, false, false);
        }
    }

    public IUnitEntity CreateEnemy(EnemyDescription enemy, Vector2 enemyPosition, Vector3[] spawningPath, IUnitEntity parent = null) {
        // Returns null before initialisation or while spawning is off, so callers must handle
        // null.
        if (!IsInited || !CanSpawning) {
            return null;
        }

        this.AwaitedSpawnWaveTime = 0f;
        UnitEntity unitEntity = this.EnemyFactory.Create(enemy, enemyPosition);
        EnemyAi enemyAi = new EnemyAi(unitEntity, enemy, enemy.AiBehaviour, this, spawningPath);
        // The AI gets its dependencies injected before it is tracked and ticked.
        Factory.Inject<EnemyAi>(enemyAi);
        this.EnemyAIs.Add(enemyAi);
        this.EnemyEntities.Add(unitEntity);

        if (unitEntity.UnitWaypoints != null) {
            Waypoints.AddRange(unitEntity.UnitWaypoints);
        }

        // The first enemy of a wave starts it: it raises OnWaveSpawned, starts the distance worker
        // on the main thread, and starts the battle theme unless silent.
        if (!this.WaveSpawned) {
            this.WaveSpawned = true;
            this.OnWaveSpawned?.Invoke(true);

            // Each wave gets a fresh token source, and the worker captures this one's token.
            this.WorkerTokenSource = new();
            this.CheckDistanceWorker(null);
            if (!this.IsSilent) {
                AdvancedAudioManager.PlayBattleTheme(true);
            }
        }

        // Deaths route to RemoveEnemy(HealthChangeContext), which unsubscribes this handler again.
        unitEntity.Health.OnDeath += this.RemoveEnemy;

        // Children are grouped by parent so that removing the parent also removes them.
        if (parent != null) {
            if (Childs.ContainsKey(parent)) {
                Childs[parent].Add(unitEntity);
            } else {
                Childs.Add(parent, new List<IUnitEntity> {unitEntity});
            }
        }

        return unitEntity;
    }

    /// <summary>
    /// Runs on the main thread, where the enemies and the hero live. After an initial delay, it
    /// checks every TimeForEnemiesToDefeatWave seconds whether any enemy is within
    /// MaxDistanceForEnemiesToDefeatWave of the hero. If none is, it flags the wave as defeated for
    /// Tick to clean up.
    /// </summary>
    private async void CheckDistanceWorker(object State) {
        CancellationToken token = this.WorkerTokenSource.Token;

        try {
            // The cast truncates the setting to whole seconds before multiplying, so 2.7 gives a
            // 2000 ms delay.
            await Task.Delay((int) EnemyWaveSettings.TimeForEnemiesToDefeatWave * 1000, token);

            while (!token.IsCancellationRequested && this.EnemyEntities.Count > 0) {
                bool isChangeWave = false;

                for (int i = 0; i < this.EnemyAIs.Count; i++) {
                    // Compares squared distances. With a limit of 5, an enemy 3 units away (9 <
                    // 25) keeps the wave alive for another interval.
                    if ((this.EnemyAIs[i].Unit.Position - this.Player.HeroEntity.Position).sqrMagnitude < EnemyWaveSettings.MaxDistanceForEnemiesToDefeatWave * EnemyWaveSettings.MaxDistanceForEnemiesToDefeatWave)
                    {
                        isChangeWave = true;
                        break;
                    }
                }

                if (isChangeWave) {
                    await Task.Delay((int) this.EnemyWaveSettings.TimeForEnemiesToDefeatWave * 1000, token);
                } else {
                    this.IsWaveDefeat = true;
                    Debug.Log("IsWaveDefeat");
                    // Tick removes every enemy, which ends the wave and this worker.
                    break;
                }
            }
        } catch (TaskCanceledException) {
            // The wave ended and cancelled the wait.
        }
    }

    public override void Tick() {
        // Every AI ticks before the sweep, tier and defeat checks.
        for (int i = 0; i < this.EnemyAIs.Count; i++) {
            this.EnemyAIs[i].Tick();
        }

        // The deadline starts at 0, so an early Tick sweeps; after that, sweeps run about every 5
        // seconds.
        if (IsTimeToKillStackedEnemy) {
            TryKillStackedEnemy();
            TimeToKillStackedEnemy = Time.timeSinceLevelLoad + KillStackedCooldown;
        }

        if (WaveSpawned) {
            SpawnWaveTime += Time.deltaTime;

            // For example, with a 30-second tier, just over 30 seconds of wave time moves the tier
            // from 0 to 1 and restarts the timer.
            if (SpawnWaveTime > EnemyWaveSettings.SecondsForEvolutionTier) {
                SpawnWaveTime = 0f;
                DamageTier++;
            }
        }

        if (IsWaveDefeat) {
            // A non-silent, forced removal ends the wave without waiting AwaitedSpawnWaveTime.
            this.CleanUp(false, true);
            IsWaveDefeat = false;
        }
    }

    private void TryKillStackedEnemy() {
        for (int i = 0; i < EnemyEntities.Count; i++) {
            if (!EnemyEntities[i].IsDead && EnemyEntities[i].Position.x > StackedEnemyPositionX)
            {
                UnitEntity enemy = EnemyEntities[i];
                HealthActions.Kill(null, enemy, enemy.Position);
                // Kill raises OnDeath, which removes the enemy from EnemyEntities, so the same
                // index is checked again. An enemy that survives (immortal) is passed over.
                if (!EnemyEntities.Contains(enemy))
                    i--;
            }
        }
    }

    public void SpawnWave() {
        // Clears current enemies silently, so no day advance happens, then starts the wave for day
        // 0.
        this.CleanUp(true);
        this.SpawnWave(0);
    }

    public async void SpawnWave(int day) {
        // With waves skipped, the day advances at once and no wave runs.
        if (SkipWaves) {
            TimeEntity.NextDay();
            return;
        }
        // Days past the last configured wave reuse it; with 3 waves, day 7 uses index 2.
        int index = Mathf.Min(day, this.EnemyWaveSettings.Waves.Count - 1);
        // The wave handler receives this foe and the session token that Deinit cancels.
        await this.EnemyWaveSettings.Waves[index].Wave.Handle(this, this.Token.Token);
    }

    public IList<IUnitEntity> GetChilds(IUnitEntity entity) {
        if (this.Childs.TryGetValue(entity, out var childs)) {
            return childs;
        }

        // An entity with no children gets a new empty list, which is not stored in Childs.
        return new List<IUnitEntity>();
    }

    public IUnitEntity GetParent(IUnitEntity entity) {
        // Takes the first parent whose child list contains the entity; an entity without a parent
        // is returned as itself.
        return this.Childs.FirstOrDefault(x => x.Value.Contains(entity)).Key ?? entity;
    }

    private void RemoveEnemy(HealthChangeContext context) {
        UnitEntity unit = context.Victim as UnitEntity;
        this.RemoveEnemy(unit);
    }

    private async void RemoveEnemy(UnitEntity unit, bool isSilent = false, bool isForce = false) {
        // Unsubscribing up front stops a later death event on the same health from coming back
        // here.
        unit.Health.OnDeath -= this.RemoveEnemy;
        // A child that died before its parent is already gone and is not counted again.
        if (!this.EnemyEntities.Remove(unit)) {
            return;
        }

        // Every removal is counted as a defeat, including silent clean-ups and cascaded children.
        SdkController.StatIncrease(this.EnemyWaveSettings.StatEnemyDefeated);

        if (this.Childs.ContainsKey(unit)) {
            for (int i = 0; i < this.Childs[unit].Count; i++) {
                // Children inherit isSilent but not isForce.
                this.RemoveEnemy(this.Childs[unit][i] as UnitEntity, isSilent);
            }
        }

        // Stops the matching AI and withdraws its waypoints from the shared list before dropping
        // it.
        for (int i = 0; i < this.EnemyAIs.Count; i++) {
            if (this.EnemyAIs[i].Unit == unit) {
                EnemyAi enemyAi = this.EnemyAIs[i];
                enemyAi.StopExecutingBehaviour();

                if (enemyAi.Unit.UnitWaypoints != null) {
                    for (int j = 0; j < enemyAi.Unit.UnitWaypoints.Count; j++) {
                        Waypoints.Remove(enemyAi.Unit.UnitWaypoints[j]);
                    }
                }

                this.EnemyAIs.RemoveAt(i);
                break;
            }
        }

        // Silent removals never end a wave; only a non-silent removal that empties the list does.
        if (!isSilent && this.WaveSpawned && this.EnemyEntities.Count == 0) {
            if (!isForce) {
                // Waits AwaitedSpawnWaveTime plus 50 ms; for example, 1.5 gives a 1550 ms delay.
                await Task.Delay((int) (AwaitedSpawnWaveTime * 1000) + 50);
            }

            // Any enemy spawned during the wait keeps the wave going; a removal that waited beside
            // another (a parent and its children) finds the wave already ended.
            if (this.EnemyEntities.Count > 0 || !this.WaveSpawned) {
                return;
            }

            this.WaveSpawned = false;
            this.OnWaveSpawned?.Invoke(false);
            // Stops the distance worker of the wave that just ended.
            this.WorkerTokenSource?.Cancel();
            if (!this.IsSilent) {
                AdvancedAudioManager.PlayBattleTheme(false);
            }

            // Ending a wave advances the day and resets tier timing.
            this.TimeEntity.NextDay();
            SpawnWaveTime = 0f;
            DamageTier = 0;
        }
    }

    public void CleanUp(bool isSilent = true, bool isForce = false) {
        // RemoveEnemy drops the unit from the list before its first await, so index 0 holds a new
        // enemy on each pass.
        while (this.EnemyEntities.Count > 0) {
            this.RemoveEnemy(this.EnemyEntities[0], isSilent, isForce);
        }
    }

    void IDayNotifier.ResetDays(int day) {
        // Resetting days clears enemies silently, so no day advance follows.
        this.CleanUp(true);
    }

    void IDayNotifier.DayEnded(int day) {
        // Each ended day starts the wave for that day index.
        this.SpawnWave(day);
    }

    public override void Deinit(Action callback) {
        // Clears enemies silently first, then cancels the wave token.
        this.Dispose();
        this.Token.Cancel();

        base.Deinit(callback);
    }

    public void Dispose() {
        this.CleanUp();
    }

    public ITransform GetNearest(Vector2 original) {
        int index = -1;

        for (int i = 0; i < EnemyEntities.Count; i++) {
            // Of equally near enemies, the earlier one is kept; with no enemies the method returns
            // null.
            if (index >= 0 && (EnemyEntities[index].Position - original).sqrMagnitude <= (EnemyEntities[i].Position - original).sqrMagnitude) {
                continue;
            }

            index = i;
        }

        return index >= 0 ? EnemyEntities[index] : null;
    }

    /// <summary>
    /// Tries priorities in order: the nearest enemy of the first listed description that has one
    /// wins. With no match, it falls back to the nearest enemy of any kind.
    /// </summary>
    public ITransform GetNearest(Vector2 original, List<EnemyDescription> priority) {
        int index = -1;

        for (int i = 0; i < priority.Count; i++) {
            for (int j = 0; j < EnemyEntities.Count; j++) {
                if (EnemyEntities[j].Description != priority[i]) {
                    continue;
                }

                if (index >= 0 && (EnemyEntities[index].Position - original).sqrMagnitude <= (EnemyEntities[j].Position - original).sqrMagnitude) {
                    continue;
                }

                index = j;
            }

            if (index >= 0) {
                return EnemyEntities[index];
            }
        }

        return GetNearest(original);
    }
}

public static class HealthActions {
    public static void Kill(TeamTag team, IHealthReceiver victim, Vector2 position) {
        // Uses the victim's current health as the damage amount.
        Damage(team, victim, victim.Health.Current, position);
    }

    public static void Damage(TeamTag team, IHealthReceiver victim, float healthDelta, Vector2 position) {
        // The context carries no changer and the negated amount, so 10 damage is a delta of -10.
        HealthChangeContext changeContext = new HealthChangeContext(null, victim, -healthDelta, position);
        victim.Health.Change(changeContext);
    }

    public static void Damage(this IHealthTransmitter changer, IHealthReceiver victim, float healthDelta, Vector2 position) {
        HealthChangeContext changeContext = new(changer, victim, -healthDelta, position);
        victim.Health.Change(changeContext);
    }

    public static void Heal(IHealthTransmitter changer, IHealthReceiver victim, float healthDelta, Vector2 position) {
        // Heals pass the amount unchanged, so a positive delta means healing.
        HealthChangeContext changeContext = new(changer, victim, healthDelta, position);
        victim.Health.Change(changeContext);
    }
}
