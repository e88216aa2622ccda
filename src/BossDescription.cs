/*
 * Holds balance data for the boss fight: its phases, the spider layer mask, a camera description,
 * view prefabs, a spawn position, zone objects, sound clips and a defeat stat. BossPhase groups
 * per-phase tentacle, acid and general settings, which BossAttackTentacleView reads for its
 * offsets, waits and speeds.
 */
using System;
using Balance;
using Object = UnityEngine.Object;
using UnityEngine;
using Gameplay;
using Physics;

public class BossDescription : BalanceObject
{
    public float TimeLastPhase;
    /// <summary>
    /// BossEndWaves takes the last element, so the array must hold at least one phase for it.
    /// </summary>
    public BossPhase[] Phases;
    public LayerMask SpiderLayerMask;
    
    public SpiderCameraDescription FarDescription;

    public BossAttackTentacleView AttackView;
    public BossHealthView HealthView;
    public BossGunView GunView;
    
    public Vector3 BodySpawnPosition;
    
    public GameObject AttetionZonePrefab;
    
    public GameObject ZoneBorder;

    public CollisionTriggerBase Acid;

    public Transform BossEyeObject;
    public LinkView BossEyeLaser;
    
    [Space]
    public AudioClipContext Shot;
    public AudioClipContext EyeAwaking;
    public AudioClipContext EyeDestroying;
    public AudioClipContext EyeLaser;
    public AudioClipContext BossDeath;
    public AudioClipContext BossDamage;
    public AudioClipContext ProjectileThrowing;
    public AudioClipContext ProjectileDestroyPerWall;
    public AudioClipContext BossFightMusic;
    
    [Header("Stats")]
    public SDK.Stat StatBossDefeated;
    
    [Serializable]
    public class BossPhase
    {
        /// <summary>
        /// Added to the tentacle's own position, not the spider's, at the start of each attack
        /// cycle.
        /// </summary>
        public Vector2 OffsetSpider;
        
        [Header("Tentacle")]
        public bool IsTentacleEnable = true;
        public float AwaitingTimeBeforeAttack = 0.2f;
        public float AwaitingTimeAfterAttack = 1f;
        /// <summary>
        /// Lunge progress per second; 6 makes the lunge last about 1/6 second.
        /// </summary>
        public float AttackSpeed = 6f;
        /// <summary>
        /// Drift progress per second; 0.2 makes the drift take about five seconds.
        /// </summary>
        public float MoveToOffsetSpeed = 0.2f;
        public float Damage = 50f;
        /// <summary>
        /// Seconds waited after the drift before the warning zone appears.
        /// </summary>
        public float Cooldown;
        public float AvailableZone = 30f;
        
        [Header("Acid")]
        public bool IsAcidEnable = true;
        public float AwaitingTimeBeforeAcid = 0.2f;
        public float AwaitingTimeAfterAcid = 1f;
        public float AcidZone;
        public float AcidDamage;
        
        [Header("Options")]
        public float TimerSeconds = 30f;
        public float Health = 100f;
        public int PainPointsQuantity = 2;
        public bool IsLockWaveTimer = true;
        
        public float ProjectileDamage;
        public ProjectileDescription ProjectileDescription;

        public WaveSetting BossWave;
    }
}
