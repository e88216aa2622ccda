/*
 * Drives the player's spider vehicle for a session. It builds the spider view once the wall
 * exists, then turns input events into moving, docking at the wall entrance, undocking, shop
 * toggling and attaching or detaching the hero. Each change is published through a status state
 * machine. IsCanChangingAttachingState is cleared while an attach, detach, walk-in or dash is
 * running, and attach, detach, walk-in and Undock refuse to start while it is false. Relic values
 * summed by CheckRelics feed speed, drilling, step damage, an optional shield refilled each day,
 * and extra hull health.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;
using Gameplay;

public class SpiderEntity : SessionEntityBase, ITalentContainer, IHealthReceiver, IHealthTransmitter
{
    public enum SpiderStatus
    {
        Waiting,
        Immobilized,
        Mobilized,
        Docking,
        Undocking,
        WaitingInSpider,
        CanDocking
    }

    [Inject] private TalentInjector TalentInjector;

    private SpiderCameraDescription CameraDescription;
    private CursorEntity Cursor;
    private PlayerEntity Player;
    private TurretEntity Turret;
    private WallEntity Wall;
    private WorldEntity World;
    private SpiderDescription Description;
    private ISpiderInput SpiderInput;
    private TimeEntity Time;
    private Action InitedCallback;
    private LinkView DashLink;
    private Spider Spider;
    private SpiderDrillEntity Drill;

    private bool IsShopping;
    /// <summary>
    /// Sum of relic speed bonuses and cheat additions, added on top of MoveSpeed.
    /// </summary>
    private float SpeedMultipler = 0;
    private float HealingPowerModifier = 0;
    private float StepDamage = 0;
    private float ShieldHealth = 0;
    private float AdditiveHealth = 0;
    private bool isDash;

    private bool IsCanChangingAttachingState = true;
    private bool isShowingDeathScreen = true;
    public bool IsDash => isDash;
    private bool isDashUp;
    public bool IsShieldOnDayStartedRefillLocked { get; set; }
    private int DrillingDistance = 1;
    private float DrillingTime = 0.1f;

    /// <summary>
    /// Starts as Waiting, the first enum value, until CreateSpider attaches the hero.
    /// </summary>
    private SpiderStatus Status;
    /// <summary>
    /// Starts with an empty handler, so the status setter can invoke it without a null check.
    /// </summary>
    public event Action<SpiderStatus> OnChangeStatus = new Action<SpiderStatus>(a => { });

    public float Speed => Description.MoveSpeed + SpeedMultipler;
    /// <summary>
    /// e.g. DockingRange 2 with MoveSpeed 5 and no bonus gives 10 units.
    /// </summary>
    private float DockingRange => Description.DockingRange * Speed;
    private bool IsPlayerIntoSpider => Spider.IsPlayerIntoModule;

    public event Action OnSpiderDestroyed;
    public event Action OnUndockingCompleted;
    public event Action OnDockingCompleted;
    public event Action onCaveOpening;

    public System.Collections.Generic.List<TalentDescription> Talents => Description.Talents;

    public HealthEntity HealthInternal;
    public HealthEntity Health
    {
        get
        {
            // Callers get the shield while it is alive, and otherwise the hull health.
            HealthEntity shield = Shield;
            if (shield == null || !shield.IsAlive)
            {
                return HealthInternal;
            }

            return Shield;
        }
    }
    public HealthEntity Shield { get; private set; }

    public Vector2 Position
    {
        get
        {
            // Before CreateSpider runs there is no view, so reads return zero and writes are
            // dropped.
            if (Spider == null)
            {
                return Vector2.zero;
            }

            return Spider.transform.position;
        }
        set
        {
            if (Spider != null)
            {
                Spider.SetPosition(value);
            }
        }
    }

    public float MoveDirection { get; private set; }

    public Bounds SpiderBounds => Spider.HealthCollider.bounds;

    public bool CanDocking => Wall.IsEntranceNear(Position, DockingRange);

    public bool IsPlayerAttached { get; private set; }
    public bool IsShowingDeathScreen { get => isShowingDeathScreen; set => isShowingDeathScreen = value; }

    public SpiderStatus CurrentStatus
    {
        get => Status;
        private set
        {
            // Repeated assignments are ignored, so listeners and the cursor only hear real
            // changes.
            if (Status == value)
            {
                return;
            }
            
            Status = value;
            OnChangeStatus(value);
            Cursor?.UpdateSpiderStatus(Status);
        }
    }

    public string Name => Description.Name;
    public TeamTag Team => Description.Team;

    public Transform BombSpawnPoint => Spider.BombSpawnPoint;
    public Transform DocStantionSpawnPoint => Spider.DocStantionSpawnPoint;
    public DronesWaypoints DronesWaypoints => Spider.DronesWaypoints;
    public Transform SeismicGeneratorSpawnPoint => Spider.SeismicGeneratorSpawnPoint;

    public Transform PlayerPoint => Spider.PlayerModulePoint;
    public Transform SpiderTransform => Spider.transform;
    public Vector2 MineSpawnPosition => Spider.MineFieldSpawnPoint.position;

    [Inject]
    public SpiderEntity(ISpiderInput spiderInput,
                        TimeEntity time,
                        WorldEntity world,
                        CursorEntity cursor,
                        PlayerEntity player,
                        TurretEntity turret,
                        SpiderDescription description)
    {
        Cursor = cursor;
        Player = player;
        Turret = turret;
        SpiderInput = spiderInput;
        Wall = world.Wall;
        World = world;
        // The view can only be built once the wall exists; CreateSpider unsubscribes itself, so it
        // runs once.
        Wall.OnWallCreated += CreateSpider;
        Description = description;
        Time = time;
        HealthInternal = new HealthEntity(Description.Health, Description.Health);
        // Zero-sized shield until CreateSpider applies relic armour.
        Shield = new HealthEntity(0, 0);
        // Only hull death kills the spider; a spent shield just makes Health fall back to
        // HealthInternal.
        HealthInternal.OnDeath += OnDeath;
    }

    void OnDayStarted()
    {
        if (IsShieldOnDayStartedRefillLocked)
        {
            return;
        }

        RefillShield();
    }

    public void RefillShield()
    {
        if (ShieldHealth > 0)
        {
            // Revives the shield to full (factor 1), crediting the hero; nothing happens when
            // relics gave no armour.
            Shield.Revive(Player.HeroEntity as UnitEntity, 1f);
        }
    }

    public override void Tick()
    {
        base.Tick();

        // Flips between Mobilized and CanDocking as the entrance comes in or out of range; any
        // other status is left alone.
        if(Status == SpiderStatus.Mobilized && CanDocking)
        {
            CurrentStatus =  SpiderStatus.CanDocking;
            return;
        }

        if(Status == SpiderStatus.CanDocking && !CanDocking)
        {
            CurrentStatus =  SpiderStatus.Mobilized;
            return;
        }
    }

    public override void Init(Action callBack)
    {
        // Kept for InitUndocking, which calls base.Init only after the first undock completes.
        InitedCallback = callBack;

        SpiderInput.OnSpiderInput += Move;
        SpiderInput.OnDocking += Docking;
        SpiderInput.OnUndocking += Undocking;
        SpiderInput.OnPlayerAttaching += AttachPlayer;
        SpiderInput.OnPlayerDeattaching += DeattachPlayer;
        SpiderInput.OnShopOpening += OpenShop;
        Time.OnDayStarted += OnDayStarted;

        // Relic totals must exist before the wall is created, because CreateSpider reads shield,
        // extra health and drilling values from them.
        CheckRelics();
    }

    public override void Deinit(Action callback)
    {
        SpiderInput.OnSpiderInput -= Move;
        SpiderInput.OnDocking -= Docking;
        SpiderInput.OnUndocking -= Undocking;
        SpiderInput.OnPlayerAttaching -= AttachPlayer;
        SpiderInput.OnPlayerDeattaching -= DeattachPlayer;
        SpiderInput.OnShopOpening -= OpenShop;
        Spider.OnChangePlayerIntoPlayerState -= OnChangeIntoSpider;

        HealthInternal.OnDeath -= OnDeath;
        Time.OnDayStarted -= OnDayStarted;

        base.Deinit(callback);
    }

    private void UnsubscribeInput()
    {
        SpiderInput.OnSpiderInput -= Move;
        SpiderInput.OnDocking -= Docking;
        SpiderInput.OnUndocking -= Undocking;
        SpiderInput.OnPlayerAttaching -= AttachPlayer;
        SpiderInput.OnPlayerDeattaching -= DeattachPlayer;
        SpiderInput.OnShopOpening -= OpenShop;
    }

    private void OnDeath(HealthChangeContext context)
    {
        Turret.SetActive(false);
        // Unsubscribing first makes the death sequence run only once.
        HealthInternal.OnDeath -= OnDeath;
        UnsubscribeInput();

        MoveDirection = 0;
        Spider.FinishMoving(true);
        Spider.Kill(() =>
        {
            SdkController.StatIncrease(Description.StatDefeat);
            OnSpiderDestroyed?.Invoke();

            if(isShowingDeathScreen)
            {
                // The death window opens only when IsShowingDeathScreen is true, after the stat
                // and OnSpiderDestroyed.
                Windows.Core.WindowsAggregator.SetWindow("DeathScreen", true);
            }
        });
    }

    private void CreateSpider()
    {
        Wall.OnWallCreated -= CreateSpider;

        Spider = Wall.CreateSpider(Description);
        Spider.Init(Description, Player.HeroEntity, () => this, OnBlockedMovingSpider, this, HealthInternal);
        Spider.UpdateFastMoving(Description.FasterMovingRelic.CurrentTier);
        // Drilling uses the relic-adjusted distance and time summed by CheckRelics.
        Drill = new SpiderDrillEntity(World, DrillingDistance, DrillingTime, Spider.DrillView);

        Spider.IsPlayerIntoModule = true;
        // The spider starts with the hero aboard and attached silently, then undocks silently;
        // InitUndocking finishes initialization when that undock completes.
        AttachPlayerInternal(true);
        OnUndockingCompleted += InitUndocking;
        Undock(true);
        Player.HeroEntity.Position = Spider.PlayerModulePosition;

        Spider.OnChangePlayerIntoPlayerState += OnChangeIntoSpider;
        Player.SetSpider(this);

        if (ShieldHealth > 0)
        {
            Shield.SetHealth(ShieldHealth, ShieldHealth);
        }
        // Extra relic health raises both max and current, e.g. 100/100 with +20 becomes 120/120.
        HealthInternal.SetHealth(HealthInternal.Max + AdditiveHealth, HealthInternal.Current + AdditiveHealth);
    }

    private bool OnBlockedMovingSpider(RaycastHit2D[] hits, bool isStep)
    {
        // No hits yield false; with zero step damage, any hit yields true without dealing damage.
        if (hits.Length == 0)
        {
            return false;
        }

        if (StepDamage == 0f)
        {
            return true;
        }

        IList<UnitEntity> units = new List<UnitEntity>();
        bool isCanDamage = false;
        for (int i = 0; i < hits.Length; i++) 
        {
            RaycastHit2D hit = hits[i];
            UnitEntity unit = null;
            if (hit.collider.TryGetComponent(out IContactHealthReceiverHandler viewHandler))
            {
                unit = viewHandler.GetReceiver(Position) as UnitEntity;
            }
            else if (hit.collider.TryGetComponent(out UnitViewCollider collider))
            {
                unit = collider.Unit.Entity;
            }
            else
            {
                // A collider that is neither a unit nor a contact receiver always makes the result
                // true.
                isCanDamage = true;
            }

            // Units hit by several rays are collected once, so each takes damage at most once per
            // call.
            if(unit != null && !units.Contains(unit))
                units.Add(unit);
        }

        for (int i = 0; i < units.Count; i++) 
        {
            UnitEntity unit = units[i];
            if (unit.SizeTag == Description.SmallMob)
            {
                // Small mobs are dealt their full max health, whether or not this is a step.
                HealthActions.Damage(this, unit, unit.Health.Max, Position);
            }

            if (isStep && unit.SizeTag == Description.LargeMob)
            {
                HealthActions.Damage(this, unit, StepDamage, Position);
            }

            // A large mob still alive after this pass makes the result true; killed ones do not.
            isCanDamage |= unit.SizeTag == Description.LargeMob && !unit.IsDead;
        }

        return isCanDamage;
    }

    private void InitUndocking()
    {
        OnUndockingCompleted -= InitUndocking;
        // Finishes base initialization with the callback saved by Init.
        base.Init(InitedCallback);
    }

    private void OnChangeIntoSpider(bool isInto)
    {
        // Tracks the hero entering or leaving the module only while in a waiting status.
        if(CurrentStatus == SpiderStatus.Waiting & isInto)
        {
            CurrentStatus = SpiderStatus.WaitingInSpider;
            return;
        }

        if(CurrentStatus == SpiderStatus.WaitingInSpider & !isInto)
        {
            CurrentStatus = SpiderStatus.Waiting;
            return;
        }
    }

    private void Move(float move)
    {
        // Input moves the spider only while it is free to roam; DockingProcess calls MoveInternal
        // directly to skip this check.
        if (Status != SpiderStatus.Mobilized && Status != SpiderStatus.CanDocking)
        {
            return;
        }

        MoveInternal(move);
    }

    public void MoveInternal(float move)
    {
        if (IsShopping || isDash)
        {
            return;
        }
        // e.g. input 2.5 becomes 1, and -0.3 stays -0.3.
        float clampedMove = Mathf.Clamp(move, -1.0f, 1.0f);
        MoveDirection = clampedMove;
        Spider.TryStartMoving(clampedMove, Speed);
    }

    public void StopForce()
    {
        Spider.FinishMoving(true);
        MoveDirection = 0f;
    }

    public void Dash(bool isUp, Action onPrepareDashAnimationCallback)
    {
        var position = Position;
        // Position is saved and restored around DockingInterupted, so cancelling a dock does not
        // shift the spider.
        Spider.DockingInterupted();
        Position = position;
        // Attach changes and turret switching stay blocked until the end callback below restores
        // them.
        IsCanChangingAttachingState = false;
        isDash = true;
        Turret.IsCanSwitchTurret = false;

        Spider.Dash(() =>
        {
            // Prepare callback: pins the saved position, hides the turret and records the dash
            // direction before notifying the caller.
            Position = position;
            Turret.SetActive(false);
            Turret.Turret.SetActive(false);
            isDashUp = isUp;
            onPrepareDashAnimationCallback.Invoke();
            
        },()=>
        {
            Turret.SetActive(true);
            isDash = false;
            Turret.Turret.SetActive(true);
            Turret.IsCanSwitchTurret = true;
            IsCanChangingAttachingState = true;
        }, isUp == false);
    }

    public void EndDash(bool isDown)
    {
        Spider.EndDash(isDown);
    }

    private void AttachPlayer()
    {
        // Attaching needs WaitingInSpider and no current attachment; if the hero is outside the
        // module, it is walked there first.
        if (IsPlayerAttached || Status != SpiderStatus.WaitingInSpider)
        {
            return;
        }

        Cursor.SetCursorWorldPosition(Position);

        if (!Spider.IsPlayerIntoModule)
        {
            MovingToPlayerModule(() =>
            {
                AttachPlayerInternal();
            });

            return;
        }

        AttachPlayerInternal();
    }

    private void DeattachPlayer()
    {
        // Detaching is allowed only with the hero attached and the spider docked (Immobilized).
        if (IsPlayerAttached && Status == SpiderStatus.Immobilized)
        {
            Cursor.SetCursorWorldPosition(Position);
            DeattachPlayerInternal();
        }
    }

    private void AttachPlayerInternal(bool isSilent = false)
    {
        if (IsCanChangingAttachingState == false)
        {
            return;
        }

        // Released only in the UpdatePlayerView callback, so a second attach or detach is refused
        // meanwhile.
        IsCanChangingAttachingState = false;
        
        Log.i("Player Attach");
        Player.Unsubscribe(this);
        CurrentStatus = SpiderStatus.Immobilized;
        Turret.SetActive(true);
        Player.HeroEntity.SetActive(false);

        Spider.UpdatePlayerView(true, () =>
        {
            Log.i("End attach");
            IsCanChangingAttachingState = true;
            IsPlayerAttached = true;
            Player.HeroEntity.Position = Spider.PlayerModulePosition;
        }, isSilent);
    }

    private async void MovingToPlayerModule(Action callBack = null)
    {
        if (IsCanChangingAttachingState == false)
        {
            return;
        }

        IsCanChangingAttachingState = false;

        // One step per physics interval; the loop stops within about 0.316 units (squared distance
        // 0.1), then snaps the hero into place.
        TimeSpan span = TimeSpan.FromSeconds(UnityEngine.Time.fixedDeltaTime);
        Player.Unsubscribe(this);

        while ((Player.HeroEntity.Position - Spider.PlayerModulePosition).sqrMagnitude > 0.1f)
        {
            Player.HeroEntity.Move(Spider.PlayerModulePosition - Player.HeroEntity.Position);
            await Task.Delay(span);
        }

        Player.HeroEntity.Position = Spider.PlayerModulePosition;
        Player.Subscribe(this);
        // The flag is released before callBack, so AttachPlayerInternal can take it again.
        IsCanChangingAttachingState = true;
        callBack?.Invoke();
    }

    private void DeattachPlayerInternal()
    {
        if (IsCanChangingAttachingState == false)
        {
            return;
        }

        IsCanChangingAttachingState = false;
        Log.i("Player Deattach");
        // The hero leaves the module but stays in WaitingInSpider, so AttachPlayer can reattach
        // it.
        CurrentStatus = SpiderStatus.WaitingInSpider;
        Turret.SetActive(false);

        Spider.UpdatePlayerView(false, () =>
        {
            Player.Subscribe(this);
            Player.HeroEntity.SetActive(true);
            Player.HeroEntity.Position = Spider.PlayerModulePosition;
            UnityEngine.Debug.Log("End attached");
            IsCanChangingAttachingState = true;
            IsPlayerAttached = false;
        }, false);
    }

    private void OpenShop()
    {
        // Shop input is ignored in both waiting statuses.
        if (Status == SpiderStatus.Waiting || Status == SpiderStatus.WaitingInSpider)
        {
            return;
        }

        // A second press closes the shop; IsShopping is cleared by the callback given to
        // Spider.OpenShop.
        if (IsShopping)
        {
            Log.i("Close Shop");
            Spider.CloseShop();
            Turret.SetActive(true);

            return;
        }

        Log.i("Open Shop");
        IsShopping = true;
        Turret.SetActive(false);

        Spider.OpenShop(() =>
        {
            IsShopping = false;
            Turret.SetActive(true);
        });
    }

    /// <summary>
    /// Combines Docking and Undocking into one toggle behind the same dash guard.
    /// </summary>
    private void SwitchDockingState()
    {
        if (isDash)
        {
            return;
        }

        if (Status == SpiderStatus.Immobilized)
        {
            Undock();
            return;
        }
        if (Status == SpiderStatus.CanDocking)
        {
            DockingProcess();
        }
    }

    private void Docking()
    {
        if (isDash)
        {
            return;
        }

        if (Status == SpiderStatus.CanDocking)
        {
            DockingProcess();
        }
    }

    private void Undocking()
    {
        if (isDash)
        {
            return;
        }

        if (Status == SpiderStatus.Immobilized)
        {
            Undock();
        }
    }

    private async void DockingProcess()
    {
        Log.i("Docking");
        
        CurrentStatus = SpiderStatus.Docking;
        // The target keeps the current X and takes the entrance Y; directionSign records which
        // side of the entrance the spider starts on.
        float entrancePosY = Wall.CurrentBranch.EnterPosition.y;
        float directionSign = Mathf.Sign(Position.y - entrancePosY);
        Vector2 finalPosition = new Vector2(Position.x, entrancePosY);

        // Squared distances are compared, e.g. DockingRangeInstant 0.1 runs the loop only for gaps
        // over 0.1 units (0.01 squared).
        if ((finalPosition - Position).sqrMagnitude > Description.DockingRangeInstant * Description.DockingRangeInstant)
        {
            float time = 0f;
            // Repeats until the spider reaches or crosses the entrance height.
            do
            {
                if (Position == finalPosition)
                {
                    Spider.DockingInterupted();
                    Spider.transform.position = finalPosition;
                    break;
                }

                time = UnityEngine.Time.timeSinceLevelLoad;
                Vector2 prevPosition = Position;
                // Full input toward the entrance every 50 ms through MoveInternal, bypassing
                // Move's status check.
                MoveInternal(Mathf.Sign(entrancePosY - Position.y));
                await Task.Delay(TimeSpan.FromSeconds(0.05));

                // If game time has advanced and the spider reports moving but its position has not
                // changed, it is blocked, so docking aborts back to Mobilized.
                if (prevPosition == Position && UnityEngine.Time.timeSinceLevelLoad - time > 0 && Spider.IsMoving)
                {
                    Log.i("Docking Failed");
                    Spider.DockingInterupted();
                    CurrentStatus = SpiderStatus.Mobilized;
                    return;
                }
            }
            while (Mathf.Sign(Position.y - entrancePosY) == directionSign && finalPosition != Position);
        }

        // Snaps exactly to the entrance height before the dock sequence.
        Spider.SetPosition(finalPosition);
        // The first callback finishes docking as Immobilized; the second drills toward the right
        // and raises onCaveOpening when done.
        Spider.Dock(() => 
        {
            CurrentStatus = SpiderStatus.Immobilized;
            OnDockingCompleted?.Invoke();
        },
        () => 
        {
            Drill.Drill(Vector3Int.right, () => 
            {
                onCaveOpening?.Invoke();
            });
        });
    }

    private void Undock(bool isSilent = false)
    {
        // Refused while an attach, detach or walk-in has cleared the flag.
        if (IsCanChangingAttachingState == false)
        {
            return;
        }

        Log.i("Undocking");
        CurrentStatus = SpiderStatus.Undocking;

        Spider.Undock(() =>
        {
            // The silent start-up undock ends in Mobilized; a normal undock ends in CanDocking
            // because the spider is still at the entrance, and Tick corrects it if it is not.
            CurrentStatus = isSilent ? SpiderStatus.Mobilized : SpiderStatus.CanDocking;
            OnUndockingCompleted?.Invoke();
        }, isSilent);
    }

    void ITalentContainer.SetTalent(TalentDescription talent)
    {
        // Each param is matched against the heal, health and healing power tags; other tags are
        // ignored.
        for (int i = 0; i < talent.Params.Count; i++)
        {
            ParamData paramData = talent.Params[i];

            if (paramData.Parameter == Description.HealTag)
            {
                // Heal is a fraction of max plus the accumulated healing power, e.g. Max 100,
                // Value 0.2 and modifier 0.1 heal 30.
                float healValue = (HealthInternal.Max * paramData.Value) + (HealthInternal.Max * HealingPowerModifier);
                HealthInternal.Set(HealthInternal.Current + healValue, Player.HeroEntity as UnitEntity);
            }
            else if (paramData.Parameter == Description.HealthTag)
            {
                HealthInternal.SetHealth(HealthInternal.Max + paramData.Value, HealthInternal.Current + paramData.Value);
            }
            else if (paramData.Parameter == Description.HealingPowerTag)
            {
                // Affects only Heal params applied after it, including later ones in the same
                // talent.
                HealingPowerModifier += paramData.Value;
            }
        }
    }

    private void CheckRelics()
    {
        for(int i = 0; i < Description.Relics.Length; i++)
        {
            // Only relics with an active ability that are in the spider count, and their values
            // are summed.
            if(Description.Relics[i].CurrentAbility && Description.Relics[i].IsInSpider)
            {
                SpeedMultipler += Description.Relics[i].GetValue(Description.SpeedTag);
                // Truncated for each relic, e.g. 1.7 adds 1.
                DrillingDistance += (int)Description.Relics[i].GetValue(Description.Distance);
				DrillingTime += Description.Relics[i].GetValue(Description.Time);
                StepDamage += Description.Relics[i].GetValue(Description.Damage);
                ShieldHealth += Description.Relics[i].GetValue(Description.Armor);
                AdditiveHealth += Description.Relics[i].GetValue(Description.HealthTag);
            }
        }
    }

    public void SetSpeedByCheats(float value) 
    {
        // Adds to the relic bonuses rather than replacing the speed.
        SpeedMultipler += value;
    }

    public void SetSnowState(bool state)
    {
        // Snow visuals change only in Waiting status.
        if (Status == SpiderStatus.Waiting)
        {
            Spider.SetSnowState(state);
        }
    }

    public void SetRainState(bool state)
    {
        Spider.SetRainState(state);
    }
}
