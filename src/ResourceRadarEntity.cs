/*
 * Runs a talent-driven resource radar. Once unlocked, each tick checks the cooldown and the hero's
 * position, then spawns a short-lived wave prefab over every resource block in the current
 * branch's zones, and over the relic, that is within range and not dead. Talent parameters set the
 * cooldown, range and lifetime in OnParametersChanged, and any space-luck bonus is passed once to
 * the drilling ability. SetDescription subscribes to OnUnlock, Unlock registers this container
 * with the TalentInjector, and Dispose resets the unlock flag.
 */
using UnityEngine;
using Zenject;

public class ResourceRadarEntity : TalentContainer, IPlayerAbility, ITickable, IDependenceOnPlayer, IDependenceOnWorld, IDependenceOnAnotherAbility, System.IDisposable
{
    /// <summary>
    /// A half-block offset used to reach a block's centre; stored as a Vector3 with z of 0.
    /// </summary>
    private readonly Vector3 BlockCenterOffset = (Vector2)new Vector2(0.5f, 0.5f);

    [Inject] private TalentInjector Injector;
    private UnitDrillingEntity Drilling;
    private WorldEntity World;
    private IUnitEntity Hero;

	private ResourceRadarDescription Description;

    private float LastTimeUsed;
    private float Cooldown;
    private float Range;
    private float Lifetime;


    public bool IsLocked { get; set; }

    /// <summary>
    /// True once the cooldown has elapsed, a branch exists and the hero's x is above 1, e.g. last
    /// used at 3 with a cooldown of 10 it turns true after 13.
    /// </summary>
    public bool CanTrigger => Time.timeSinceLevelLoad - (LastTimeUsed + Cooldown) > 0f && World.CurrentBranch != null && Hero.Position.x > 1f;

    [Inject]
    private void SetDescription(ResourceRadarDescription description)
    {
        AbilityDescription = description;
        Description = description;
        Description.OnUnlock += Unlock;
        OnParametersChanged();

        // Cooldown was just computed, so the radar starts one cooldown in the past and can fire at
        // once.
        LastTimeUsed = -Cooldown;
    }

    public void Unlock()
	{
        // Unsubscribing first means the container is registered once.
        Description.OnUnlock -= Unlock;
        Injector.ImplementContainers(new ITalentContainer[] { this });
    }

    public void Dispose()
    {
        // A radar that was never unlocked is still subscribed, so the handler is removed; the flag
        // is then cleared either way.
        if (!Description.IsUnlocked)
            Description.OnUnlock -= Unlock;
        Description.IsUnlocked = false;
    }

    void ITickable.Tick()
    {
        if (Description.IsUnlocked && CanTrigger)
        {
            // Without zone data nothing is shown and LastTimeUsed is unchanged, so the check
            // repeats on the next tick.
            if(World.CurrentBranch.BiomeMetadata?.Zones != null)
            {
                ShowWaves();
                return;
            }
        }
    }

    private void ShowWaves()
	{
        Vector2 position = Hero.Position;
        // Squared range so it compares with sqrMagnitude, e.g. a range of 5 gives 25.
        float range = Range * Range;

        for (int i = 0; i < World.CurrentBranch.BiomeMetadata.Zones.Length; i++)
        {
            ZoneMetadata zone = World.CurrentBranch.BiomeMetadata.Zones[i];
            for (int j = 0; j < zone.Resources.Length; j++)
            {
                if (zone.Resources[j].Count > 0)
                {
                    for (int k = 0; k < zone.Resources[j].Positions.Count; k++)
                    {
                        Vector2Int blockPosition = zone.Resources[j].Positions[k];
                        // Zone positions are shifted up by the biome's StartHeight, and the wave
                        // point is moved to the block's centre.
                        Vector2 centerBlockPosition = new Vector2(blockPosition.x + BlockCenterOffset.x, blockPosition.y + BlockCenterOffset.y + World.CurrentBranch.BiomeMetadata.StartHeight);
                        Vector3Int offsetBlockPosition = new Vector3Int(blockPosition.x, blockPosition.y + World.CurrentBranch.BiomeMetadata.StartHeight);
                        if ((centerBlockPosition - position).sqrMagnitude < range && World.CurrentBranch.TryGetBlock(offsetBlockPosition, out BlockEntity block, false) && !block.IsDeath)
                            CreateWave(centerBlockPosition);
                    }
                }
            }
        }

        if(World.CurrentBranch.IsContainsRelic)
        {
            // The relic's distance is measured from its block corner, but its wave is placed at
            // the block centre.
            if ((new Vector2(World.CurrentBranch.RelicPosition.x, World.CurrentBranch.RelicPosition.y) - position).sqrMagnitude < range && World.CurrentBranch.TryGetBlock(World.CurrentBranch.RelicPosition, out BlockEntity block, false) && !block.IsDeath)
                CreateWave((Vector3Int)World.CurrentBranch.RelicPosition + BlockCenterOffset);
        }

        // The cooldown restarts even when no wave was created.
        LastTimeUsed = Time.timeSinceLevelLoad;
    }

    private void CreateWave(Vector2 position)
	{
        var wave = UnityEngine.Object.Instantiate(Description.Wave);
        wave.transform.position = new Vector3(position.x, position.y);
        // Each wave is destroyed after Lifetime seconds.
        UnityEngine.Object.Destroy(wave, Lifetime);
    }

	protected override void OnParametersChanged()
	{
		Cooldown = ApplyParameter(Description.CooldownParam, Description.Cooldown);
		Range = ApplyParameter(Description.RangeParam, Description.Range);
        Lifetime = ApplyParameter(Description.TimeParam, Description.Lifetime);
        // The accumulated space luck is passed on and then removed, so later parameter changes do
        // not add it again.
        if (HasParameter(Description.SpaceLuckParam))
        {
            Drilling.AddSpaceLuck(AccumulateParameter(Description.SpaceLuckParam));
			RemoveParameter(Description.SpaceLuckParam);
        }
    }

	void IDependenceOnPlayer.InjectHero(PlayerEntity player, IUnitEntity hero) => Hero = hero;

    void IDependenceOnWorld.SetWorld(WorldEntity world) => World = world;

    /// <summary>
    /// The returned ability is cast to UnitDrillingEntity.
    /// </summary>
    void IDependenceOnAnotherAbility.SetFuncSet(System.Func<System.Type, IPlayerAbility> func) => Drilling = (UnitDrillingEntity)func(typeof(UnitDrillingEntity));
}
