/*
 * Runs a multi-phase boss fight that is driven by countdown timers. Init spawns the boss views
 * under a new root and keeps them hidden, unless the chosen profile marks the boss as dead;
 * PostInit then starts the first phase timer. When a timer expires, OnTimerExpected starts the
 * current phase: health body, tentacle attack, acid gun, zone borders, music and repeating waves.
 * A boss death tears these down through DeathBoss, raises PhaseIndex and starts the next timer.
 * Once all phases are beaten, the next timer leads to LastPhase, where an immortal body and eye
 * appear and the laser kills the spider, with IsLastPhase, IsWaving and two cancellation sources
 * coordinating the coroutine and async paths.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;
using Zenject;
using Gameplay;
using Gameplay.View.Cameras;

public class BossEntity : SessionEntityBase, ICameraTrigger, IHealthTransmitter , IHealthReceiver
{
    public string Name => nameof(BossEntity);
    public TeamTag Team { get; }
    public HealthEntity Health { get; private set; }
    public Transform EyeTransform => Eye;
    /// <summary>
    /// Forwards to the health view, which filters to living, active pain points; this is only
    /// usable after Init has created the view.
    /// </summary>
    public ITransform[] DamagablePoints => HealthView.DamagablePoints;
    public bool IsSpawned { get; private set; }
    /// <summary>
    /// Reads the chosen profile's flag rather than Health, so it reports the profile's record and
    /// not the current phase's hit points.
    /// </summary>
    public bool IsDeath => ProfilesContainer.ChooseEntity.IsBossDeath;
    
    [Inject] private SpiderEntity Spider;
    [Inject] private CameraEntity Camera;
    [Inject] private BossDescription Description;
    [Inject] private FoeEntity Foe;
    [Inject] private TimeEntity Time;
    [Inject] private ProfileEntityContainer ProfilesContainer;
    [Inject] private PlayerEntity Player;
    
    private BossAttackTentacleView AttackView;
    private BossHealthView HealthView;
    private BossGunView Gun;
    private TimerView TimerText;
    private Transform UpBorder;
    private Transform DownBorder;
    private Transform Eye;
    private LinkView Laser;
    public event Action<bool> OnBossSpawnedStateChange = delegate { };
    public event Action OnBossPhaseStart = delegate { };
    public event Action OnBossPhaseEnd = delegate { };
    public event Action<CameraDescriptionBase> OnTriggerStart = delegate { };
    public event Action<CameraDescriptionBase> OnTriggerEnd = delegate { };
    public event Action OnEyeDeath = delegate { };

    /// <summary>
    /// Index into Description.Phases: it starts at 0 and rises by one on each boss death, and a
    /// value equal to Phases.Length sends the next timer expiry into LastPhase.
    /// </summary>
    private int PhaseIndex;
    /// <summary>
    /// True from a phase start until OnBossDeath; it gates the extra waves that OnWaveSpawner
    /// launches a frame later.
    /// </summary>
    private bool IsWaving;
    
    private Physics.CollisionTriggerBase TriggeredAcid;
    
    /// <summary>
    /// Once set, it makes OnTimerExpected return at once, so no further regular phase can start.
    /// </summary>
    private bool IsLastPhase;
    
    /// <summary>
    /// One source cancels both the boss music and the wave loop of the current fight; it is
    /// replaced at every phase start and in AwakingRoutine.
    /// </summary>
    private CancellationTokenSource BattleThemeToken;
    /// <summary>
    /// Cancels the running phase countdown; the cheat key in Tick is the only caller of Cancel
    /// here.
    /// </summary>
    private CancellationTokenSource TimerToken;

    public override void Init(Action callBack)
    {
        // The player is linked to the boss before the early return, so the link exists even when
        // the boss is already defeated.
        Player.SetBoss(this);
        
        // A defeated boss skips all view creation, so every view field and Health stay null on
        // this path.
        if (ProfilesContainer.ChooseEntity.IsBossDeath)
        {
            base.Init(callBack);
            return;
        }
        
        Transform bossRoot = new GameObject("Boss").transform;
        Description.FarDescription.Inject(Spider);
        Camera.AddTrigger(this);

        // Spawned 10 units left of the body spawn point and then moved to the spider's height;
        // e.g. spawn (50, 0) and spider y 3 give (40, 3).
        AttackView = UnityEngine.Object.Instantiate(Description.AttackView, Description.BodySpawnPosition + Vector3.left * (20f / 2), Quaternion.identity, bossRoot);
        AttackView.transform.position
            = new Vector3(Description.BodySpawnPosition.x, Spider.Position.y) + Vector3.left * (20f / 2);
        // The tentacle view reports hits through OnSpiderShot, which applies the current phase's
        // damage.
        AttackView.Init(Description.SpiderLayerMask, OnSpiderShot, Spider, Description.AttetionZonePrefab);
        AttackView.gameObject.SetActive(false);

        // The same placement as the tentacle view, but 3 units left of the spawn x.
        HealthView = UnityEngine.Object.Instantiate(Description.HealthView, Description.BodySpawnPosition + Vector3.left * (6f / 2), Quaternion.identity, bossRoot);
        HealthView.transform.position =
            new Vector3(Description.BodySpawnPosition.x, Spider.Position.y) + Vector3.left * (6f / 2);

        // Health starts from the first phase's Health value, passed as both arguments; later
        // phases reset it in StartHealth.
        Health = new HealthEntity(Description.Phases[PhaseIndex].Health, Description.Phases[PhaseIndex].Health);
        // This subscription drives phase progression: each death runs OnBossDeath, which advances
        // PhaseIndex and restarts the timer.
        Health.OnDeath += OnBossDeath;
        // The view resolves its receiver lazily through this lambda, so it always sees this
        // entity.
        HealthView.Init(() => this);
        HealthView.gameObject.SetActive(false);

        UpBorder = UnityEngine.Object.Instantiate(Description.ZoneBorder, bossRoot).transform;
        DownBorder = UnityEngine.Object.Instantiate(Description.ZoneBorder, bossRoot).transform;

        // Parallax stays off for the regular phases; AwakingRoutine switches it back on only for
        // the laser ending.
        if (HealthView.TryGetComponent(out ParallaxBehaviour hcomponent))
        {
            hcomponent.enabled = false;
        }
        // A negative y scale mirrors one border prefab, so the same asset serves as the upper
        // edge.
        UpBorder.localScale = new Vector3(1f, -1f, 1f);
        UpBorder.gameObject.SetActive(false);
        DownBorder.gameObject.SetActive(false);
        Gun = UnityEngine.Object.Instantiate(Description.GunView, HealthView.transform);
        // The gun's damage callback damages the spider on the boss's behalf at the spider's
        // position at that moment; the gun is parented to the health view at zero offset, so it
        // moves with the body.
        Gun.Init(Spider, Description.SpiderLayerMask, 
            d => 
            { HealthActions.Damage(this, Spider, d, Spider.Position); }
            , Description.ProjectileThrowing, Description.ProjectileDestroyPerWall);
        Gun.transform.localPosition = Vector3.zero;

        // Eye and laser stay hidden until the final phase shows them.
        Eye = UnityEngine.Object.Instantiate(Description.BossEyeObject, bossRoot);
        Eye.position = HealthView.transform.position;
        Eye.gameObject.SetActive(false);

        Laser = UnityEngine.Object.Instantiate(Description.BossEyeLaser, bossRoot);
        Laser.gameObject.SetActive(false);
        
        base.Init(callBack);
    }

    public override void Deinit(Action callback)
    {
        // The null checks cover the defeated-boss path, where Init returned before Health was
        // built.
        if (Health != null)
        {
            Health.OnDeath -= OnBossDeath;
        }
        if (Camera != null)
        {
            Camera.RemoveTrigger(this);
        }
        base.Deinit(callback);
    }

    public override void Tick()
    {
        // In cheat builds, F4 cancels the phase countdown.
        if (ShortAccess.Build.CheatsEnable && Input.GetKeyDown(KeyCode.F4))
        {
            TimerToken?.Cancel();
        }
        
        base.Tick();
    }

    public override void PostInit()
    {
        // Found by scene name; the view is looked up even for a defeated boss so that it can be
        // hidden.
        TimerText = GameObject.Find("BossTimer").GetComponent<TimerView>();
        if (ProfilesContainer.ChooseEntity.IsBossDeath)
        {
            TimerText.gameObject.SetActive(false);
            base.PostInit();
            return;
        }

        // The first phase's countdown updates the display on each tick and calls OnTimerExpected
        // when it finishes.
        TimerToken = new CancellationTokenSource();
        CoroutineHelper.LaunchTimer(
            Description.Phases[PhaseIndex].TimerSeconds,
            OnTimerExpected, TimerToken.Token,
            time => TimerText.SetTime(time));
        
        base.PostInit();
    }

    private void OnTimerExpected()
    {
        if (IsLastPhase)
        {
            return;            
        }

        // IsSpawned is raised and announced before the phase check, so the final-phase path
        // reports it as well.
        IsSpawned = true;
        OnBossSpawnedStateChange(IsSpawned);
        // With 3 phases, the third death sets PhaseIndex to 3; the timer started there uses
        // TimeLastPhase, and its expiry lands here and starts LastPhase.
        if (PhaseIndex >= Description.Phases.Length)
        {
            LastPhase();
            return;
        }

        // The shield refill lock is released, and the shield refilled, in OnBossDeath.
        Spider.IsShieldOnDayStartedRefillLocked = true;
        StartHealth(Description.Phases[PhaseIndex]);
        // Phases that lock the wave timer reset and pause day progress; OnBossDeath resumes it for
        // the same phase before PhaseIndex advances.
        if (Description.Phases[PhaseIndex].IsLockWaveTimer)
        {
            Time.ResetDayProgress();
            Time.PauseProgress(true);
        }
        StartAttack();
        StartGun();
        BlockZone(Description.Phases[PhaseIndex].AvailableZone);
        IsWaving = true;
        // Unsubscribed in DeathBoss, which runs at every phase end.
        Foe.OnWaveSpawned += OnWaveSpawner;
        BattleThemeToken = new CancellationTokenSource();
        // Music and waves share this token, so a single Cancel in DeathBoss stops both.
        AdvancedAudioManager.Play(Description.BossFightMusic, default, true, BattleThemeToken);
        SpawnWaves(BattleThemeToken.Token, Description.Phases[PhaseIndex].BossWave);
    }

    private async void SpawnWaves(CancellationToken token, WaveSetting wave)
    {
        // A missing wave setting returns before Foe is silenced; DeathBoss clears IsSilent again.
        if (!wave) return;
        Foe.IsSilent = true;
        // Each pass awaits one full run of the wave, then repeats it until the fight token is
        // cancelled.
        while (!token.IsCancellationRequested)
        {
            await wave.Wave.Handle(Foe, token);
        }
    }

    private void BlockZone(float availableZone)
    {
        // The borders sit availableZone apart, centred on the spider's height; e.g. spider y 2 and
        // zone 8 put the upper border at 6 and the lower at -2, both at the spider's x.
        Vector2 borderPosition = Spider.Position;
        borderPosition.y += availableZone / 2;
        
        UpBorder.position = borderPosition;
        
        borderPosition.y -= availableZone;
        DownBorder.position = borderPosition;

        Vector3 from = UpBorder.position;
        // Each border first jumps to 10 units left of the spawn x, then slides to its target at
        // speed 2, which takes about half a second.
        UpBorder.position = new Vector3(Description.BodySpawnPosition.x - 10f, UpBorder.position.y);
        UpBorder.gameObject.SetActive(true);
        CoroutineHelper.LaunchCoroutine(Move(UpBorder, UpBorder.transform.position, from, 2.0f));
        
        from = DownBorder.position;
        DownBorder.position = new Vector3(Description.BodySpawnPosition.x - 10f, DownBorder.position.y);
        DownBorder.gameObject.SetActive(true);
        CoroutineHelper.LaunchCoroutine(Move(DownBorder, DownBorder.transform.position, from, 2.0f));
    }

    public void LastPhase()
    {
        // The flag is set before the coroutine starts, so any later timer expiry is ignored.
        IsLastPhase = true;
        CoroutineHelper.LaunchCoroutine(LastPhaseRoutine());
    }
    
    public void LastPhaseWithoutLaser(Vector3 position, Action callback)
    {
        IsLastPhase = true;
        // The callback runs once the awakening sequence completes; no laser or kill follows on
        // this path.
        CoroutineHelper.LaunchCoroutineWithCompletion(AwakingRoutine(true, position), callback, true);
    }

    IEnumerator LastPhaseRoutine()
    {
        yield return AwakingRoutine(false, Vector3.zero);

        AdvancedAudioManager.Play(Description.EyeLaser, default, false);
        Laser.gameObject.SetActive(true);
        // The laser runs from the eye to the eye's second child, so the eye prefab needs at least
        // two children.
        Laser.Init(Eye, Eye.GetChild(1));
        
        yield return SpiderMustDie();
    }

    IEnumerator SpiderMustDie()
    {                
        // While the spider is immortal, the kill is held back and an error is logged every half
        // second.
        while (Spider.HealthInternal.IsImmortal)
        {
            Debug.LogError("Борис, выключи читы!");
            yield return new WaitForSeconds(0.5f);
        }
        // Kill is repeated every frame until the hull it targets is dead.
        while (Spider.HealthInternal.IsAlive)
        {
            Spider.HealthInternal.Kill(new HealthChangeContext(this, Spider, Spider.HealthInternal.Max, Spider.Position));
            yield return null;
        }
    }

    IEnumerator AwakingRoutine(bool isWithoutLaser, Vector3 targetPosition)
    {
        // A fresh token restarts the fight music for the ending; ForceStopBossTheme or DeathBoss
        // can cancel it.
        BattleThemeToken = new CancellationTokenSource();
        AdvancedAudioManager.Play(Description.BossFightMusic, default, true, BattleThemeToken);

        Time.PauseProgress(true);

        Foe.CleanUp(false, false);
        // A null phase makes the body immortal; in the laser path targetPosition is zero, which
        // StartHealth treats as following the player point.
        StartHealth(null, targetPosition);

        if (HealthView.TryGetComponent(out ParallaxBehaviour hcomponent))
        {
            hcomponent.enabled = !isWithoutLaser;
        }
        if (Eye.TryGetComponent(out ParallaxBehaviour ecomponent))
        {
            ecomponent.enabled = !isWithoutLaser;
        }
        
        // The eye is placed 60 units left of the spawn x, and placed again after the 6 second wait
        // because the spider may have moved meanwhile.
        Eye.position = new Vector3(Description.BodySpawnPosition.x - 60f, isWithoutLaser ? targetPosition.y : Spider.PlayerPoint.position.y);
        // A fixed 56 unit zone is centred on the spider's height, as BlockZone does for regular
        // phases.
        BlockZone(56f);
            
        yield return new WaitForSeconds(6f);
        Eye.gameObject.SetActive(true);
        Eye.position = new Vector3(Description.BodySpawnPosition.x - 60f, isWithoutLaser ? targetPosition.y : Spider.PlayerPoint.position.y);

        if (isWithoutLaser)
        {
            // The eye slides from 30 units left of the spawn x to 1 unit right of it in about a
            // second; MoveToSpider below keeps the same x path but overrides the y each frame with
            // the spider's.
            yield return Move(Eye, new Vector3(Description.BodySpawnPosition.x - 30f, targetPosition.y), new Vector3(Description.BodySpawnPosition.x + 1f, targetPosition.y));
        }
        else
        {
            yield return MoveToSpider(Eye, new Vector3(Description.BodySpawnPosition.x - 30f, targetPosition.y), new Vector3(Description.BodySpawnPosition.x + 1f, targetPosition.y));
            // After arriving, the eye keeps following the spider's height until it is hidden or
            // destroyed.
            CoroutineHelper.LaunchCoroutine(EyeMovingToSpider());
        }
        yield return new WaitForSeconds(5f);
        
        // Without an Animator there is no wake-up sound and no 3 second wait; otherwise the whole
        // sequence takes roughly 6 + 1 + 5 + 3 seconds.
        if (Eye.TryGetComponent(out Animator animator))
        {
            AdvancedAudioManager.Play(Description.EyeAwaking, default, false);
            animator.SetTrigger("WakeUp");
            yield return new WaitForSeconds(3f);
        }
    }

    public void ForceStopBossTheme()
    {
        // Setting the field to null makes the null-conditional Cancel in DeathBoss skip it
        // afterwards.
        BattleThemeToken.Cancel();
        BattleThemeToken = null;
    }
    
    void ResumeZone(float speed = 1)
    {
        // Both borders slide back to 10 units left of the spawn x and are hidden on arrival; speed
        // scales the duration, so speed 2 takes about half a second.
        CoroutineHelper.LaunchCoroutineWithCompletion(Move(
            UpBorder.transform, UpBorder.transform.position,
            new Vector3(Description.BodySpawnPosition.x - 10f, UpBorder.transform.position.y), speed), () =>
        {
            UpBorder.gameObject.SetActive(false);
        }, true);
        CoroutineHelper.LaunchCoroutineWithCompletion(Move(
            DownBorder.transform, DownBorder.transform.position,
            new Vector3(Description.BodySpawnPosition.x - 10f, DownBorder.transform.position.y), speed
            ), () =>
        {
            DownBorder.gameObject.SetActive(false);
        }, true);
    }

    private void StartAttack()
    {
        // The tentacle view is only shown and started for phases that enable it; StopAttack runs
        // regardless.
        if (Description.Phases[PhaseIndex].IsTentacleEnable)
        {
            AttackView.gameObject.SetActive(true);
            AttackView.StartPhase(Description.Phases[PhaseIndex]);
        }
    }

    private void StartGun()
    {
        // The gun is only shown and started for phases that enable acid.
        if (Description.Phases[PhaseIndex].IsAcidEnable)
        {
            Gun.gameObject.SetActive(true);
            Gun.StartPhase(Description.Phases[PhaseIndex]);
        }
    }

    private void StartHealth(BossDescription.BossPhase phase = null, Vector3 targetPosition = default)
    {
        // Paired with the unsubscribe in StopHealth; calling this twice without StopHealth adds
        // the handler twice. The immediate call syncs the camera trigger with the spider's current
        // status.
        Spider.OnChangeStatus += OnChangeSpiderStatus;
        OnChangeSpiderStatus(Spider.CurrentStatus);
        HealthView.gameObject.SetActive(true);
        HealthView.transform.position =
            new Vector3(Description.BodySpawnPosition.x - 10f, Spider.PlayerPoint.position.y);
        Health.Revive(this);
        // A phase sets health and shows that phase's pain points; without one, every pain point is
        // hidden and Health is made immortal, so the final body cannot be damaged.
        if (phase != null)
        {
            Health.SetHealth(phase.Health, phase.Health);
            HealthView.Revive(phase);
        }
        else
        {
            HealthView.Immortal();
            Health.IsImmortal = true;
        }
        HealthView.gameObject.SetActive(true);
        // With a phase or a zero target, the body ends at the spawn x and at the player's height
        // shifted against the spider's movement; e.g. player y 4 and MoveDirection 1 give y 2.5.
        if (phase != null || targetPosition == Vector3.zero)
        {
            CoroutineHelper.LaunchCoroutine(Move(HealthView.transform,
                new Vector3(Description.BodySpawnPosition.x - 10f, Spider.PlayerPoint.position.y),
                new Vector3(Description.BodySpawnPosition.x, Spider.PlayerPoint.position.y - (Spider.MoveDirection * 1.5f))));
        }
        else
        {
            CoroutineHelper.LaunchCoroutine(Move(HealthView.transform,
                new Vector3(Description.BodySpawnPosition.x - 10f, targetPosition.y),
                new Vector3(Description.BodySpawnPosition.x, targetPosition.y)));
        }
    }

    private void OnChangeSpiderStatus(SpiderEntity.SpiderStatus Obj)
    {
        // Any non-default spider status starts the far camera trigger, and the default status ends
        // it.
        if (Obj != default(SpiderEntity.SpiderStatus))
        {
            OnTriggerStart(Description.FarDescription);
            return;
        }
        OnTriggerEnd(Description.FarDescription);
    }

    private void StopAttack()
    {
        AttackView.StopPhase();
        // The tentacle slides to 20 units left of the spawn x while tracking the spider's height,
        // and is hidden on arrival.
        CoroutineHelper.LaunchCoroutineWithCompletion(MoveToSpider(AttackView.transform,
            AttackView.transform.position,
            new Vector3(Description.BodySpawnPosition.x, Spider.Position.y) + Vector3.left * 20f), () =>
        {
            AttackView.gameObject.SetActive(false);
        }, true);
    }

    void StopHealth(float speed = 1)
    {
        Spider.OnChangeStatus -= OnChangeSpiderStatus;
        // The trigger is ended explicitly because the status handler removed above will no longer
        // do it.
        OnTriggerEnd(Description.FarDescription);
        HealthView.Reset();

        CoroutineHelper.LaunchCoroutineWithCompletion(MoveToSpider(HealthView.transform,
            HealthView.transform.position,
            new Vector3(Description.BodySpawnPosition.x, Spider.Position.y) + Vector3.left * 10f, 
            speed), () =>
        {
            HealthView.gameObject.SetActive(false);
        }, true);
    }

    void StopGun()
    {
        Gun.StopPhase();
        // Deactivating the GameObject also stops its running projectile coroutine, on top of the
        // cleared flag.
        Gun.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only a wave that is not spawned triggers a new one, and it ends with the phase, as the
    /// phase's own waves do. It starts a frame later, so that a wave the foe ends by clearing its
    /// enemies is not refilled inside the clearing, and only while the phase is still waving.
    /// </summary>
    async void OnWaveSpawner(bool isSpawned)
    {
        if (isSpawned == false)
        {
            await System.Threading.Tasks.Task.Yield();
            if (IsWaving)
            {
                // The returned task is not awaited, so this handler returns at once and the wave
                // runs under the fight token.
                Description.Phases[PhaseIndex].BossWave.Wave.Handle(Foe, BattleThemeToken.Token);
            }
        }
    }

    void OnSpiderShot()
    {
        AdvancedAudioManager.Play(Description.Shot, default, false);
        // Damage comes from the current phase's value, so it changes as PhaseIndex advances.
        HealthActions.Damage(this, this.Spider, Description.Phases[PhaseIndex].Damage, this.Spider.Position);
    }

    void OnBossDeath(HealthChangeContext context)
    {
        IsSpawned = false;
        OnBossSpawnedStateChange(IsSpawned);
        
        // Teardown runs before PhaseIndex++, so the stop calls and the lock check below still use
        // the phase that just ended.
        DeathBoss();

        if (Description.Phases[PhaseIndex].IsLockWaveTimer)
        {
            Time.PauseProgress(false);
        }

        PhaseIndex++;
        SdkController.StatIncrease(Description.StatBossDefeated);
        
        TimerToken = new CancellationTokenSource();
        CoroutineHelper.LaunchTimer(
            PhaseIndex < Description.Phases.Length ? Description.Phases[PhaseIndex].TimerSeconds : Description.TimeLastPhase,
            OnTimerExpected, TimerToken.Token,
            time => TimerText.SetTime(time));

        Spider.IsShieldOnDayStartedRefillLocked = false;
        Spider.RefillShield();
        
        // IsWaving is cleared only after the cleanup; wave continuations already queued see it on
        // their next frame and stop.
        Foe.CleanUp(false, true);
        IsWaving = false;
    }
    
    public void DeathEye()
    {
        // The sound and the death animation need an Animator, but OnEyeDeath is raised in every
        // case.
        if (Eye.TryGetComponent(out Animator animator))
        {
            AdvancedAudioManager.Play(Description.EyeDestroying, default, false, null);
            animator.SetTrigger("Death");
        }
        OnEyeDeath();
    }

    /// <summary>
    /// Shared teardown for every phase end, with defaults from OnBossDeath; withEye is the final
    /// kill, which also retreats the eye, hides the timer and pauses time progress.
    /// </summary>
    public void DeathBoss(bool withEye = false, float speed = 1f)
    {
        Foe.IsSilent = false;
        
        BattleThemeToken?.Cancel();
        Foe.OnWaveSpawned -= OnWaveSpawner;
        AdvancedAudioManager.Play(withEye ? Description.BossDeath : Description.BossDamage, default, false);
        StopAttack();
        StopHealth(speed);
        StopGun();
        ResumeZone(speed);
        // The regular battle theme resumes according to whether any enemies are still alive.
        AdvancedAudioManager.PlayBattleTheme(Foe.EnemyEntities.Count > 0);
                    
        if (withEye)
        {
            CoroutineHelper.LaunchCoroutineWithCompletion(Move(Eye.transform, Eye.position,
                new Vector3(Description.BodySpawnPosition.x - 30f, HealthView.transform.position.y), speed), () =>
            {
                Eye.gameObject.SetActive(false);
            }, true);
            TimerText.gameObject.SetActive(false);
            Time.PauseProgress(true);
        }
    }

    IEnumerator Move(Transform tr, Vector3 from, Vector3 to, float speed = 1)
    {
        // Linear move taking about 1/speed seconds; speed must be positive, since zero keeps the
        // loop running forever.
        float t = 0;
        while (t < 1)
        {
            tr.position = Vector3.LerpUnclamped(from, to, t);
            yield return null;
            // t grows only after the yield, so the first frame sits exactly at from, and the final
            // assignment snaps past any overshoot to to.
            t += UnityEngine.Time.deltaTime * speed;
        }
        tr.position = to;
    }

    IEnumerator MoveToSpider(Transform tr, Vector3 from, Vector3 to, float speed = 1)
    {
        // Waits a frame before and after the loop; x is interpolated while y copies the spider's
        // height every frame, including the final snap.
        yield return null;
        float t = 0;
        while (t < 1)
        {
            to.y = Spider.Position.y;
            tr.position = new Vector3(Vector3.LerpUnclamped(from, to, t).x, Spider.Position.y);

            yield return null;
            t += UnityEngine.Time.deltaTime * speed;
        }
        yield return null;
        to.y = Spider.Position.y;
        tr.position = to;
    }
    IEnumerator EyeMovingToSpider()
    {
        // The loop ends once the eye is destroyed or hidden, for example when DeathBoss hides it
        // after its retreat.
        while (Eye && Eye.gameObject.activeSelf)
        {
            Vector3 pos = Eye.position;
            pos.y = Spider.Position.y;
            Eye.position = pos;
            yield return null;
        }
    }

    public void Disable()
    {
        // A missing border means Init took the defeated-boss path and created no views, so there
        // is nothing to hide.
        if (!UpBorder)
        {
            return;
        }
        
        UpBorder.gameObject.SetActive(false);
        DownBorder.gameObject.SetActive(false);
        HealthView.gameObject.SetActive(false);
        Eye.gameObject.SetActive(false);
    }
}
