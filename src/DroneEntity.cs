/*
 * Controls one drone. Each Update wanders between random waypoints that avoid the last three
 * chosen, and when the cooldown allows it picks a target and fires an asynchronous burst. The
 * target is the nearest prioritized enemy within range, or else a random damageable boss point.
 * The entity subscribes to the target's death and to boss spawn changes, and Destroy releases both
 * and removes the drone object. SetParams and SetDescription must run, after injection, before
 * Update.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

public class DroneEntity
{
    /// <summary>
    /// The waypoint list should hold more points than this count so that GetNextWaypoint always has
    /// a candidate.
    /// </summary>
    private const int LastVisitedPointsSaveCount = 3;
    
    [Inject] private FoeEntity FoeEntity;
    [Inject] private BossEntity Boss;

    private IParamsProvider ParamProvider;
    private ProjectileDescription Projectile;
    private List<EnemyDescription> Priority;
    
    private Drone Drone;
    private DroneWaypointList Waypoints;
    private int BulletsInRow;
    private float AttackCooldown;
    private float AttackDelayInRow;
    private float SqrMaxRange;

    private bool IsAttacking;
    private bool IsAttackCanceled;
    private Vector2 MovingTarget;
    private float LastAttackTime;
    private float MovingTargetChangeTime;

    private bool CanChangeMovingTarget => Time.timeSinceLevelLoad - (MovingTargetChangeTime + Drone.ChangeMovingTargetDelay) > 0;
    /// <summary>
    /// Blocked during a burst and until the cooldown has passed since the last attack; with
    /// cooldown 3 and a last attack at 10 s, attacks resume after 13 s.
    /// </summary>
    private bool CanAttack => !IsAttacking && Time.timeSinceLevelLoad - (LastAttackTime + AttackCooldown) > 0;
    
    private ITransform TargetCandidate;
    
    private ITransform AttackTargetTransform;
    private IHealthReceiver AttackTargetHealth;
    private List<Vector2> RandomPointList;
    private List<Vector2> LastVisitedPoints;

    private AudioClipContext Fly;
    private AudioClipContext Shot;

    private CancellationTokenSource FlySource = new CancellationTokenSource();

    public DroneEntity(Drone drone, DroneWaypointList waypointList, List<EnemyDescription> priority, AudioClipContext fly, AudioClipContext shot)
    {
        Drone = drone;
        Waypoints = waypointList;
        Priority = priority;
        LastVisitedPoints = new List<Vector2>(Waypoints.Point.Count);
        RandomPointList = new List<Vector2>(Waypoints.Point.Count);
        Fly = fly;
        Shot = shot;
        // Cleanup touches engine objects and runs only through an explicit Destroy call.
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// When the boss goes away, drop the target and restart the cooldown from now.
    /// </summary>
    private void BossStateChange(bool state)
    {
        if (!state)
        {
            OnTargetDeath(null);
            LastAttackTime = Time.timeSinceLevelLoad;
        }
    }

    ~DroneEntity()
    {
        Destroy();
    }

    /// <summary>
    /// A running burst is flagged to stop after its current shot; it cannot be interrupted
    /// mid-delay.
    /// </summary>
    public void Destroy()
    {
        if (IsAttacking)
        {
            IsAttackCanceled = true;
        }
        
        if (AttackTargetHealth != null)
        {
            AttackTargetHealth.Health.OnDeath -= OnTargetDeath;
        }

        if (Boss != null)
        {
            Boss.OnBossSpawnedStateChange -= BossStateChange;
        }

        if (Drone != null)
        {
            Object.Destroy(Drone.gameObject);
        }
    }

    public void SetParams(int bulletsInRow, float attackCooldown, float attackDelayInRow, float maxRange)
    {
        BulletsInRow = bulletsInRow;
        AttackCooldown = attackCooldown;
        AttackDelayInRow = attackDelayInRow;
        // Stored squared for comparison with sqrMagnitude; a range of 64 gives 4096.
        SqrMaxRange = maxRange * maxRange;
    }
    
    public void SetDescription(ProjectileDescription projectile, IParamsProvider paramProvider)
    {
        this.Projectile = projectile;
        ParamProvider = paramProvider;

        // Destroy removes this subscription; calling this twice would subscribe twice.
        Boss.OnBossSpawnedStateChange += BossStateChange;
    }

    public void Update()
    {
        Move();
        Attack();
    }

    private void Attack()
    {
        if (FoeEntity.EnemyEntities.Count > 0 || Boss.IsSpawned)
        {
            if (CanAttack)
            {
                // Retarget when there is no target or it has left range, unsubscribing from the
                // old target's death first.
                if (AttackTargetHealth == null || (AttackTargetTransform.Position - Drone.Position).sqrMagnitude > SqrMaxRange)
                {
                    if (AttackTargetHealth != null)
                    {
                        AttackTargetHealth.Health.OnDeath -= OnTargetDeath;
                    }
                    AttackTargetTransform = GetNextTarget();
                    // A null target or one without health leaves nothing to attack this tick, and
                    // a retarget is tried on the next one.
                    AttackTargetHealth = AttackTargetTransform as IHealthReceiver;
                    if (AttackTargetHealth != null)
                    {
                        AttackTargetHealth.Health.OnDeath += OnTargetDeath;
                    }
                }

                if (AttackTargetHealth != null)
                {
                    DoAttack();
                }
            }
        }
    }

    private void OnTargetDeath(HealthChangeContext _)
    {
        if (AttackTargetHealth != null)
        {
            AttackTargetHealth.Health.OnDeath -= OnTargetDeath;
            AttackTargetHealth = null;
        }

        AttackTargetTransform = null;

        // Mid-burst, the cooldown restarts at once and the loop exits after its pending delay.
        if (IsAttacking)
        {
            IsAttackCanceled = true;
            FinishAttack();
        }
    }

    /// <summary>
    /// Runs as fire-and-forget; IsAttacking blocks new bursts meanwhile. The do-while always fires
    /// at least once, each shot aimed at the target's current position. With 3 bullets and 0.1 s,
    /// three shots go 100 ms apart and a final 100 ms wait comes before FinishAttack.
    /// </summary>
    private async void DoAttack()
    {
        IsAttacking = true;
        var bulletsLefts = BulletsInRow;
        var delay = (int)(AttackDelayInRow * 1000);
        do
        {
            AdvancedAudioManager.Play(Shot, new AudioContext(), false);
            Projectile.Launch(Drone.Position, AttackTargetTransform.Position - Drone.Position, ParamProvider);
            await Task.Delay(delay);
        } while (--bulletsLefts > 0 && !IsAttackCanceled);

        // Clears the flag so the next burst is not cut short.
        IsAttackCanceled = false;
        FinishAttack();
    }

    private void FinishAttack()
    {
        LastAttackTime = Time.timeSinceLevelLoad;
        IsAttacking = false;
    }

    private void Move()
    {
        if (CanChangeMovingTarget)
        {
            MovingTarget = GetNextWaypoint();
            // Keeps only the most recent three targets as exclusions.
            LastVisitedPoints.Add(MovingTarget);
            if (LastVisitedPoints.Count > LastVisitedPointsSaveCount)
            {
                LastVisitedPoints.RemoveAt(0);
            }
            MovingTargetChangeTime = Time.timeSinceLevelLoad;
            Drone.PlayRotate();
        }

        Drone.Move(MovingTarget);
    }

    private Vector2 GetNextWaypoint()
    {
        RandomPointList.Clear();

        for (int i = 0; i < Waypoints.Point.Count; i++)
        {
            if (!LastVisitedPoints.Contains(Waypoints.Point[i].localPosition))
            {
                RandomPointList.Add(Waypoints.Point[i].localPosition);
            }
        }

        // The integer upper bound is exclusive, so every candidate index is valid.
        int randomIndex = Random.Range(0, RandomPointList.Count);
        return RandomPointList[randomIndex];
    }

    private ITransform GetNextTarget()
    {
        if (FoeEntity.HasEnemy)
        {
            var enemy = FoeEntity.GetNearest(Drone.Position, Priority);
            // An out-of-range nearest enemy yields no target; there is no fallback to the boss
            // while enemies exist.
            if ((enemy.Position - Drone.Position).sqrMagnitude > SqrMaxRange)
            {
                return null;
            }

            return enemy;
        }
        else if (Boss.IsSpawned)
        {
            var bossTransforms = Boss.DamagablePoints;
            if (bossTransforms.Length > 0)
            {
                // A random damageable point is chosen on each retarget.
                return bossTransforms[Random.Range(0, bossTransforms.Length)];
            }
        }

        return null;
    }
}
