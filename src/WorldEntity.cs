/*
 * Owns the session's world: the wall of tiers, the shared list of loose resources and an optional
 * hub. Init hands the player to the wall, builds tiers from metadata for the chosen profile and
 * generates the wall around the origin. It then spawns the hub and finally reports completion
 * through the base class. The lookup methods scan the resource list linearly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

public class WorldEntity : SessionEntityBase, IDisposable
{
    public WallEntity Wall { get; private set; }
    public DungeonBranchEntity CurrentBranch => Wall?.CurrentBranch;
    /// <summary>
    /// Shared with the wall, which disposes and clears it on every tier change.
    /// </summary>
    public List<ResourceEntity> LevelResources { get; } = new();
    public HubEntity CurrentHub { get; private set; }
    
    public event Action OnBreakCurrentHub = () => { };

    private CancellationTokenSource CancellationTokenSource;
    private PlayerEntity Player;
    private bool isEndDungeon;
    private WorldDescription WorldDescription;
    private ProfileEntityContainer ProfileEntityContainer;
    private InjectedCreatingPrefabsFactory Factory;
    
    [Inject]
    public WorldEntity(WorldDescription worldDescription,
        GizmosRender render, PlayerEntity player, InjectedCreatingPrefabsFactory factory, ProfileEntityContainer profileContainer)
    {
        Player = player;
        CancellationTokenSource = new CancellationTokenSource();
        render.SetWorld(this);
        // Outside play mode, construction stops here and leaves Wall null, which Dispose guards
        // against.
        if (!Application.isPlaying) return;

        WorldDescription = worldDescription;
        ProfileEntityContainer = profileContainer;
        Factory = factory;
        Wall = new WallEntity(worldDescription, worldDescription.TierChangeLine,
            render, factory, worldDescription.TransparentTile, worldDescription.DistanceToHubForGenerationWallBlock);
        player.SetWorld(this);
    }
    
    public override async void Init(Action callBack)
    {
        // SetHero is not awaited; it waits for the hero in the background while the tiers are
        // built.
        Wall.SetHero(Player);
        // When no profile has been chosen, a fallback profile is used to create the metadata.
        Wall.SetTiers((await WorldDescription.CreateMetadata(ProfileEntityContainer.ChooseEntity ?? new ProfileEntity("test", 0))), WorldDescription.Tiers);

        await Wall.Init(Vector3.zero, LevelResources);

        // The home base stands where the world starts; its death breaks the current hub.
        if (WorldDescription.Hub)
        {
            CurrentHub = new HubEntity(WorldDescription.Hub, Vector3.zero, Factory);
            CurrentHub.Generate();
            CurrentHub.Health.OnDeath += OnDestroyCurrentHub;
        }
        
        base.Init(callBack);
    }

    private void OnDestroyCurrentHub(HealthChangeContext context)
    {
        OnBreakCurrentHub();
    }
    
    public override void Deinit(Action callback)
    {
        if (CurrentHub != null)
        {
            CurrentHub.Health.OnDeath -= OnDestroyCurrentHub;
            CurrentHub.Dispose();
        }

        Wall.Dispose();
        base.Deinit(callback);
    }

    public override void Tick()
    {
        Wall.Update();
    }

    public void Dispose()
    {
        CurrentBranch?.Dispose();
        Wall?.Dispose();
        CancellationTokenSource?.Cancel();
    }

    public Vector2 GetItemPosition(DraggingRelicDescription relic)
    {
        var res = GetRelic(relic);
        if (res != null)
            return res.Position;
        // Returns (-1000,-1000) when the relic is not in the level list.
        return Vector2.one * -1000;
    }

    public ResourceEntity GetRelic(DraggingRelicDescription relic)
    {
        for (var i = 0; i < LevelResources.Count; i++)
            if (LevelResources[i].Relic == relic)
                return LevelResources[i];
        return null;
    }

    public ResourceEntity GetResourceAtPosition(Vector2 itemPosition)
    {
        // The match uses Vector2 equality, which in Unity tolerates tiny differences; the first
        // resource at that point wins, and null means none was found.
        for (var i = 0; i < LevelResources.Count; i++)
            if (LevelResources[i].Position == itemPosition)
                return LevelResources[i];
        return null;
    }
}
