/*
 * Runs the hero's drill gun. A primary press starts drilling and a release stops it. While
 * drilling, each fixed tick casts one ray per angle from the gun barrel and draws it. At most
 * every 1/DrillingTickRate seconds, the blocks around each hit point are damaged, with the damage
 * split between them. Broken blocks yield resources, plus a luck roll and a possible space luck
 * drop. Damage, luck and ray length are recomputed from talents each time, while ray angles, speed
 * and space luck are one-time bonuses consumed after use.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Zenject;

public class UnitDrillingEntity : TalentContainer, IPlayerAbility, IInitializable, System.IDisposable, IDependenceOnPlayer, IDependenceOnWorld, IFixedTickable
{
    /// <summary>
    /// Sampling step for the circle of points around each hit.
    /// </summary>
    private const float DrillStep = 0.05f;

    private PlayerEntity Player;

    private TalentInjector Injector;

    private WorldEntity Level;

    private UnitEntity Hero;

    private IAimInput Input;

    private DrillGun DrillGun;

    private DrillDescription Description;

    private CancellationTokenSource DrillGunToken;

    private CancellationTokenSource DrillGunDrillingBlockToken;

    private bool IsDrilling;

    private float RayDistance;

    private float NextDrillingTime;

    /// <summary>
    /// Reused raycast buffer. Only the first hit is read.
    /// </summary>
    private RaycastHit2D[] DrillRaycastResults = new RaycastHit2D[4];

    /// <summary>
    /// Blocks gathered for one hit point. The list is cleared on each TryDrilling call and holds no
    /// duplicates.
    /// </summary>
    private List<BlockEntity> DrillingBlocks = new List<BlockEntity>(4);
    
    /// <summary>
    /// Starts with a single straight ray at angle 0. Talents add more angles.
    /// </summary>
    private List<float> RayAngles = new List<float>(4) { 0 };

    private int Damage;

    private float LuckChance;

    private float SpaceLuckChance;

    /// <summary>
    /// Added to Damage before the damage is split between blocks. DocStationAbility adds and
    /// removes its bonus here.
    /// </summary>
    public int CustomDamageModifier { get; set; }

    private bool IsDrillingTime => NextDrillingTime < Time.timeSinceLevelLoad;

    private float DrillingTickRate => Description.DrillingTickRate;

    /// <summary>
    /// Rolls again on every read. With 0.25, Random.value falls below it about a quarter of the
    /// time.
    /// </summary>
    private bool SpaceLuckTriggered => SpaceLuckChance > 0 && SpaceLuckChance > Random.value;

    /// <summary>
    /// RayDistance is set to its base before OnParametersChanged may scale it.
    /// </summary>
    [Inject]
    private void Inject(DrillDescription description, IAimInput input, TalentInjector injector)
    {
        Input = input;
        Description = description;
        AbilityDescription = description;
        Injector = injector;

        Input.OnPrimaryPush += OnDrillStart;
        Input.OnPrimaryRelease += OnDrillFinish;

        RayDistance = Description.RayDistanceBase;

        OnParametersChanged();
    }

    ~UnitDrillingEntity()
    {
        Input.OnPrimaryPush -= OnDrillStart;
        Input.OnPrimaryRelease -= OnDrillFinish;

        if (DrillGun)
        {
            DrillGun.OnResetState -= ResetState;
        }
    }

    public void Initialize()
    {
        Injector.ImplementContainers(this);
    }

    public void Dispose()
    {
        Input.OnPrimaryPush -= OnDrillStart;
        Input.OnPrimaryRelease -= OnDrillFinish;

        if (DrillGun)
        {
            DrillGun.OnResetState -= ResetState;
        }
    }

    public void FixedTick()
    {
        Drill();
    }

    public void AddSpaceLuck(float value)
    {
        SpaceLuckChance += value;
    }

    /// <summary>
    /// Stops drilling when the gun reports a reset from the Drilling state.
    /// </summary>
    private void ResetState(DrillGun.DrillGunState currentState)
    {
        if(currentState == DrillGun.DrillGunState.Drilling)
        {
            StopDrilling();
        }
    }

    private void OnDrillStart()
    {
        // Presses are ignored while the player's input is not subscribed.
        if(!Player.IsInputSubscribed)
        {
            return;
        }

        StartDrilling();
    }
    
    private void OnDrillFinish()
    {
        StopDrilling();
    }

    private void StartDrilling()
    {
        // A press that drops a held hoover item is used up by the drop and does not start
        // drilling.
        if(IsDrilling || DrillGun.TryDropHooverItem())
        {
            return;
        }

        DrillGun.ResetState();

        IsDrilling = true;

        UpdateDrillGunSound(true);

        DrillGun.StartDrilling();
    }

    /// <summary>
    /// The IsDrilling guard keeps the start and stop calls paired, so the gun sound token created
    /// in StartDrilling exists when it is cancelled here.
    /// </summary>
    private void StopDrilling()
    {
        if(!IsDrilling)
        {
            return;
        }

        UpdateDrillGunSound(false);
        UpdateDrillingBlockSound(false);

        IsDrilling = false;

        DrillGun.HideRays();
    }

    private void Drill()
    {
        if(!IsDrilling)
        {
            return;
        }

        var hit = false;
        var drill = false;

        // Each ray runs from the barrel along the gun direction, rotated by its angle. On a hit,
        // the visible ray is cut to the hit distance. Otherwise it is drawn at full RayDistance
        // with the fallback point.
        for (var i = 0; i < RayAngles.Count; i++)
        {
            var distance = RayDistance;
            var drillPoint = new Vector2(-Screen.width, 0);

            var drillDir = DrillGun.GunDirection.Rotate(RayAngles[i]);
            if (Physics2D.RaycastNonAlloc(DrillGun.GunBarrelPosition, drillDir, DrillRaycastResults, RayDistance, Description.RayLayerMask) > 0)
            {
                drillPoint = DrillRaycastResults[0].point;
                distance = (DrillGun.GunBarrelPosition - drillPoint).magnitude;
                drill |= TryDrilling(drillPoint);
                hit = true;
            }

            DrillGun.ShowRays(i, distance, drillPoint);
        }

        // The drilling time moves forward only after the loop, so in a tick where drilling is
        // allowed every hitting ray drills. With DrillingTickRate 3, the next drilling comes about
        // 0.33 s later.
        if (drill)
        {
            NextDrillingTime = Time.timeSinceLevelLoad + 1 / DrillingTickRate;
        }

        // The block sound plays while any ray hits, whether or not this tick drilled.
        UpdateDrillingBlockSound(hit);

        DrillGun.Animate(RayAngles.Count);
    }

    /// <summary>
    /// Returns true whenever drilling time has come, even if no block lies around the point. Any
    /// hit therefore delays the next drilling.
    /// </summary>
    private bool TryDrilling(Vector2 drillPoint)
    {
        if(!IsDrillingTime)
        {
            return false;
        }

        DrillingBlocks.Clear();

        // Blocks under points sampled on a circle of DrillRadius around the hit are collected once
        // each.
        var circlePoints = drillPoint.GetCirclePoints(Description.DrillRadius, DrillStep);
        for (var i = 0; i < circlePoints.Count; i++)
        {
            if (Level.CurrentBranch.TryGetBlock(Level.CurrentBranch.GetCellPosition(circlePoints[i]), out var block, true) && !DrillingBlocks.Contains(block))
            {
                DrillingBlocks.Add(block);
            }
        }

        if (DrillingBlocks.Count > 0)
        {
            // Integer division: a damage of 10 over 3 blocks gives 3 to each block.
            var takingDamage = (Damage + CustomDamageModifier) / DrillingBlocks.Count;
            for (var i = 0; i < DrillingBlocks.Count; i++)
            {
                DrillingBlocks[i].TakeDamage(takingDamage, drillPoint, BreakBlock);
            }
        }

        return true;
    }

    private void BreakBlock(BlockEntity block)
    {
        // The luck roll turns LuckChance into a 0 or 1 that is passed to GetResource.
        var chance = Random.value < LuckChance ? 1 : 0;
        var resources = block.GetResource(Hero.Position, chance);
        if (resources != null)
        {
            Level.LevelResources.AddRange(resources);
        }

        // space luck
        if (SpaceLuckTriggered && Level.CurrentBranch.BiomeDescription && Level.CurrentBranch.BiomeDescription.RareResType && Level.CurrentBranch.BiomeDescription.BaseResType)
        {
            // The rare and base resource types have equal odds. The extra drop needs a biome
            // description with both types set.
            var description = Random.value > 0.5f ? Level.CurrentBranch.BiomeDescription.RareResType : Level.CurrentBranch.BiomeDescription.BaseResType;
            var resource = block.CreateResource(description, Hero.Position);
            if (resource != null)
            {
                Level.LevelResources.Add(resource);
            }
        }

        DrillGun.DestroyBlock();
    }

    /// <summary>
    /// Starts the looping block sound once per run of hits and cancels it when hits stop. A null
    /// token means the sound is not playing.
    /// </summary>
    private void UpdateDrillingBlockSound(bool state)
    {
        if(state && DrillGunDrillingBlockToken == null)
        {
            DrillGunDrillingBlockToken = new CancellationTokenSource();
            AdvancedAudioManager.Play(Description.DrillGunDrillingBlockSound, default, true, DrillGunDrillingBlockToken);
        }
        else if(!state && DrillGunDrillingBlockToken != null)
        {
            DrillGunDrillingBlockToken.Cancel();
            DrillGunDrillingBlockToken = null;
        }
    }

    private void UpdateDrillGunSound(bool state)
    {
        if(state)
        {
            DrillGunToken = new CancellationTokenSource();
            AdvancedAudioManager.Play(Description.DrillGunSound, default, true, DrillGunToken);
        }
        else
        {
            DrillGunToken.Cancel();
            DrillGunToken = null;
        }
    }

    protected override void OnParametersChanged()
    {
        // Recomputed on every parameter change, unlike the one-time bonuses below.
        Damage = Description.TakingBlockHealth + (int)AccumulateParameter(Description.DamageParam);
        LuckChance = AccumulateParameter(Description.LuckParam);
        RayDistance = ApplyParameter(Description.SizeParam, Description.RayDistanceBase);

        // Each ray angle tag is applied once and then removed, so later parameter changes do not
        // apply it again.
        if(HasParameter(Description.RayAngle1Param))
        {
            UpdateRayAngle(0, AccumulateParameter(Description.RayAngle1Param));
            RemoveParameter(Description.RayAngle1Param);
        }
        
        if(HasParameter(Description.RayAngle2Param))
        {
            UpdateRayAngle(1, AccumulateParameter(Description.RayAngle2Param));
            RemoveParameter(Description.RayAngle2Param);
        }

        if (HasParameter(Description.RayAngle3Param))
        {
            UpdateRayAngle(2, AccumulateParameter(Description.RayAngle3Param));
            RemoveParameter(Description.RayAngle3Param);
        }

        // Speed and space luck are added onto existing values. Their tags are removed straight
        // after, so the bonus is not added a second time.
        if (HasParameter(Description.SpeedParam))
        {
            Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier + AccumulateParameter(Description.SpeedParam));
            RemoveParameter(Description.SpeedParam);
        }

        if (HasParameter(Description.SpaceLuckParam))
        {
            AddSpaceLuck(AccumulateParameter(Description.SpaceLuckParam));
            RemoveParameter(Description.SpaceLuckParam);
        }
    }

    /// <summary>
    /// Pads the list with straight rays up to index. Setting index 2 when one angle exists adds two
    /// zeros first, then sets the third entry.
    /// </summary>
    private void UpdateRayAngle(int index, float value)
    {
        while(RayAngles.Count <= index)
        {
            RayAngles.Add(0);
        }

        RayAngles[index] = value;
        DrillGun.UpdateRayAngle(index, value);
    }

    void IDependenceOnPlayer.InjectHero(PlayerEntity player ,IUnitEntity hero)
    {
        Player = player;
        Hero = (UnitEntity)hero;
        // The drill gun is taken from the hero's components. Its reset event is subscribed so
        // drilling stops on a reset.
        DrillGun = Hero.GetComponent<DrillGun>();
        DrillGun.OnResetState += ResetState;
    }

    void IDependenceOnWorld.SetWorld(WorldEntity world)
    {
        Level = world;
    }

    public bool IsLocked { get; set; }
}
