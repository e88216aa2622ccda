/*
 * Builds and runs the vertical world as a stack of tiers that share three tilemaps under one grid.
 * SetTiers creates one tier per metadata entry and subscribes to its events. Init then picks the
 * tier holding height 0, generates it and places two line triggers toward its neighbours. Each
 * tier-change event tears down the old tier and the shared resource list, then generates the new
 * tier if it has not been generated before. Generation runs under one cancellation source, which
 * is replaced for each new generation.
 */
using Gameplay.View.Cameras;
using Physics.Triggers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Tilemaps;
using Zenject;

public class WallEntity : IDisposable
{
    private InjectedCreatingPrefabsFactory Factory;
    private IUnitEntity Character;

    private Tilemap WorldCollision;
    private Tilemap Background;
    private Tilemap Decoration;
    private Spider Spider;

    /// <summary>
    /// This prefab is instantiated twice in Init to make the up and down lines.
    /// </summary>
    private Trigger TierChangeLine;

    private WorldDescription World;
    private int WallXPosition;
    private bool IsDownBorder;
    private bool IsUpBorder;
    /// <summary>
    /// This is the same list the caller passes to Init, so clearing it on a tier change empties the
    /// caller's list too.
    /// </summary>
    private IList<ResourceEntity> LevelResourcesList;

    public int WallX => WallXPosition;
    public DungeonBranchEntity CurrentBranch => CurrentTier?.CurrentBranch;
    public TierEntity CurrentTier { get; private set; }
    public TierEntity[] Tiers;
    public Trigger TierUpLine;
    public Trigger TierDownLine;

    /// <summary>
    /// Starts from 0, so the result is never below 0, even when every tier lies below 0.
    /// </summary>
    public int MaxHeightWall
    {
        get
        {
            var max = 0;
            for (var i = 0; i < Tiers.Length; i++)
                if (Tiers[i].Borders.y > max) max = Tiers[i].Borders.y;
            return max;
        }
    }
    /// <summary>
    /// Starts from 0, so the result is never above 0; for example, lower borders 5 and -30 give
    /// -30, while 5 and 10 give 0.
    /// </summary>
    public int MinHeightWall
    {
        get
        {
            var min = 0;
            for (var i = 0; i < Tiers.Length; i++)
                if (Tiers[i].Borders.x < min) min = Tiers[i].Borders.x;
            return min;
        }
    }
    public List<EnemySpawnPoint> EnemySpawnPoints => Spider.EnemySpawnHolder.Points;
    public List<Waypoint> EnemyWaypoints => Spider.EnemyWaypointsHolder.Points;
    public Tilemap Tilemap => WorldCollision;
    public Vector2 SpiderPosition => Spider.transform.position;

    private GizmosRender Render;
    private TileBase Transparent;

    public event Action OnChangeDungeon = () => { };
    public event Action OnChangeCave = () => { };
    public event Action<BlockEntity> OnDestroyBlock = (BlockEntity a) => { };
    public event Action OnWallCreated = () => { };
    public event Action<TierEntity, TierEntity> OnChangeTier = (TierEntity a, TierEntity b) => { };

    private CancellationTokenSource GenerationSource;
    private int DistanceHubForGenerationWallBlock;

    public WallEntity(WorldDescription description, Trigger tierChangeLine, GizmosRender render, InjectedCreatingPrefabsFactory factory, TileBase transparent, int distanceToHubForGenerationWallBlock)
    {
        World = description;
        Factory = factory;
        TierChangeLine = tierChangeLine;
        Render = render;
        Transparent = transparent;
        DistanceHubForGenerationWallBlock = distanceToHubForGenerationWallBlock;
    }

    /// <summary>
    /// Handles a tier asking to move to another index; indexes outside the array are ignored before
    /// anything is torn down.
    /// </summary>
    private async void OnChangeTierIndex(int fromIndex, int toIndex, Vector3 position)
    {
        if (toIndex >= Tiers.Length || toIndex < 0) return;
        // Cancels any generation still running for the old tier before that tier is disposed.
        GenerationSource.Cancel();
        Tiers[fromIndex].Dispose();

        for (var i = 0; i < LevelResourcesList.Count; i++)
            LevelResourcesList[i].Dispose();

        LevelResourcesList.Clear();

        // The two line references swap roles, so the line that was up is passed on as the down
        // line and the other way round.
        var down = TierUpLine;
        var up = TierDownLine;

        TierDownLine = down;
        TierUpLine = up;

        var current = Tiers[toIndex];

        OnChangeTier(Tiers[fromIndex], Tiers[toIndex]);

        if (World.StatClouds) SdkController.StatIncrease(World.StatClouds);

        var up2 = Tiers.Length > toIndex + 1;
        var down2 = toIndex - 1 >= 0;
        CurrentTier = current;

        // A tier that is already generated is only made current; a first visit generates it under
        // a fresh cancellation source, because the old one was cancelled above.
        if (!current.IsInited)
        {
            GenerationSource.Dispose();
            GenerationSource = new CancellationTokenSource();
            Debug.LogError("To Down: " + (fromIndex > toIndex));
            // Shifts the start position half a unit left before it is converted to a cell and
            // passed on.
            position.x -= 0.5f;

            await current.Init(LevelResourcesList, toIndex, fromIndex > toIndex, up2, down2,
                WorldCollision, Background, Decoration, TierUpLine,
                TierDownLine, WorldCollision.WorldToCell(position), up2 ? Tiers[toIndex + 1].Borders.x : 0,
                down2 ? Tiers[toIndex - 1].Borders.y : 0, position, GenerationSource.Token);
        }
    }

    /// <summary>
    /// Tiers line up with the metadata entries by index; a name with no matching description hands
    /// the tier a null description.
    /// </summary>
    public void SetTiers(WorldMetadata world, IList<TierDescription> tiersDescriptions)
    {
        Tiers = new TierEntity[world.Tiers.Length];

        for (var i = 0; i < world.Tiers.Length; i++)
        {
            var tier = new TierEntity(GetTier(world.Tiers[i].Name, tiersDescriptions), world.Tiers[i], Transparent,
                Render, Factory, DistanceHubForGenerationWallBlock);

            Tiers[i] = tier;
            tier.OnChangeTierIndex += OnChangeTierIndex;
            tier.OnDestroyBlock += OnDestroyBlockInternal;
            // Character is null until SetHero has finished waiting for the hero; SetHero then
            // hands the hero to these tiers.
            tier.SetHero(Character);
        }
    }

    public async Task Init(Vector3 position, IList<ResourceEntity> levelResourcesList)
    {
        // Needs SetTiers to have run first, because tier selection reads Tiers.
        LevelResourcesList = levelResourcesList;
        InitTilemaps(position);
        TierUpLine = Factory.Instantiate(TierChangeLine, Vector3.zero, Quaternion.identity);
        TierDownLine = Factory.Instantiate(TierChangeLine, Vector3.zero, Quaternion.identity);

      

        // Picks the tier whose borders enclose 0, borders included. If none does, index stays 0
        // and the first tier is used.
        var index = 0;
        // For example, tiers with borders (5,20) and (25,50) do not enclose 0, so tier 0 is
        // generated even though it starts at 5.
        for (var i = 0; i < Tiers.Length; i++)
            if (Tiers[i].Borders.x <= 0)
                if (Tiers[i].Borders.y >= 0)
                {
                    CurrentTier = Tiers[i];
                    index = i;
                    break;
                }

        CurrentTier = Tiers[index];

        var containsUp = Tiers.Length > index + 1;
        var containsDown = index - 1 >= 0;

        GenerationSource = new CancellationTokenSource();

        // Generation starts at cell (WallXPosition, 0) with the flag set to true, and receives
        // each neighbour's near border, or 0 when that neighbour is missing.
        await CurrentTier.Init(levelResourcesList, index, true, containsUp, containsDown, WorldCollision,
            Background, Decoration, TierUpLine, TierDownLine,
            new Vector3Int(WallXPosition, 0), containsUp ? Tiers[index + 1].Borders.x : 0,
            containsDown ? Tiers[index - 1].Borders.y : 0, position, GenerationSource.Token);

        if (containsUp)
        {
            // The line sits midway between the two borders using integer division; for example, a
            // top of 20 and a next bottom of 25 give row 22.
            var y = (CurrentTier.Borders.y + Tiers[index + 1].Borders.x) / 2;
            var upLinePosition = new Vector3Int(WallXPosition, y);
            TierUpLine.transform.position = WorldCollision.GetCellCenterWorld(upLinePosition);
        }

        if (containsDown)
        {
            // Division truncates toward zero; for example, a bottom of -10 and a previous top of
            // -15 give row -12.
            var y = (CurrentTier.Borders.x + Tiers[index - 1].Borders.y) / 2;
            var downLinePosition = new Vector3Int(WallXPosition, y);
            TierDownLine.transform.position = WorldCollision.GetCellCenterWorld(downLinePosition);
        }

        TierDownLine.GetComponent<ParallaxBehaviour>().Init();
        TierUpLine.GetComponent<ParallaxBehaviour>().Init();

        // Raised only after generation and line placement have finished.
        OnWallCreated();
    }

    public void Dispose()
    {
        for (var i = 0; i < Tiers.Length; i++)
        {
            if (Tiers[i] != null)
            {
                Tiers[i].OnDestroyBlock -= OnDestroyBlockInternal;
                Tiers[i].OnChangeTierIndex -= OnChangeTierIndex;
                Tiers[i].Dispose();
                Tiers[i] = null;
            }
        }

        Array.Clear(Tiers, 0, Tiers.Length);
    }

    private void OnDestroyBlockInternal(BlockEntity block)
    {
        OnDestroyBlock(block);
    }

    private void InitTilemaps(Vector3 position)
    {
        // All three tilemaps share this grid, so their cells line up; only WorldCollision gets a
        // collider.
        var gridGO = new GameObject("Grid", typeof(Grid));
        gridGO.transform.position = position;
        WorldCollision = new GameObject("WorldCollision", typeof(Tilemap), typeof(TilemapCollider2D),
            typeof(TilemapRenderer)).GetComponent<Tilemap>();
        WorldCollision.transform.SetParent(gridGO.transform);
        WorldCollision.gameObject.layer = LayerMask.NameToLayer("Tilemap");

        Background = new GameObject("Background", typeof(Tilemap), typeof(TilemapRenderer)).GetComponent<Tilemap>();
        Background.transform.SetParent(gridGO.transform);

        Decoration = new GameObject("Decoration", typeof(Tilemap), typeof(TilemapRenderer)).GetComponent<Tilemap>();
        Decoration.transform.SetParent(gridGO.transform);

        // Sorting orders put the collision tilemap at -50, the background at -10 and the
        // decorations at 1 within their layers.
        WorldCollision.GetComponent<TilemapRenderer>().sortingOrder = -50;
        WorldCollision.gameObject.layer = 15;

        if (Background.TryGetComponent<TilemapRenderer>(out var backgroundRenderer))
        {
            backgroundRenderer.sortingOrder = -10;
            backgroundRenderer.sortingLayerName = "Wow";
        }

        if (Decoration.TryGetComponent<TilemapRenderer>(out var decorationRenderer))
        {
            decorationRenderer.sortingLayerName = "Tilemap";
            decorationRenderer.sortingOrder = 1;
        }

        gridGO.transform.position = gridGO.transform.position;

        // Computed after the grid is placed at position, so this is the cell column of that same
        // point.
        WallXPosition = WorldCollision.WorldToCell(position).x;
    }

    private TierDescription GetTier(string name, IList<TierDescription> tiers)
    {
        for (var i = 0; i < tiers.Count; i++)
            if (tiers[i].name == name)
                return tiers[i];

        return null;
    }

    public void Update()
    {
        if (Character == null) return;
        CurrentTier.Update();
    }

    public async void SetHero(PlayerEntity character)
    {
        // Polls, yielding between checks, until the player has a hero, without blocking the
        // caller.
        while (character.HeroEntity == null)
        {
            await Task.Yield();
        }

        Character = character.HeroEntity;

        // Tiers made before the hero appeared got none, so they receive it now.
        if (Tiers != null)
            for (var i = 0; i < Tiers.Length; i++)
                Tiers[i]?.SetHero(Character);
    }

    public Spider CreateSpider(SpiderDescription description)
    {
        // Requires a current branch; the spider spawns SpawnRange below that branch's entrance and
        // one unit to the left.
        var pos = (Vector2)CurrentBranch.EnterPosition;
        pos.y -= description.SpawnRange;
        pos.x -= 1;
        return Spider = Factory.Instantiate(description.Prefab, pos, Quaternion.identity);
    }

    public bool IsEntranceNear(Vector2 position, float range)
    {
        // Only vertical distance counts. With no branch, dist is null, both comparisons are false
        // and the result is false. For example, an entrance at y 10, a position at y 7 and a range
        // of 5 give 3, so the result is true.
        var dist = CurrentBranch?.EnterPosition.y - position.y;
        return -range < dist && dist < range;
    }
}
