/*
 * Builds a dungeon level on tilemaps in two async phases. Prepare runs the base preparation first.
 * It then scans the level rectangle and records each cell the level generator accepts in
 * PlacedBlocksMeta, skipping unbreakable cells, and finally runs the cluster step. Generate walks
 * the placed cells and resolves each one's zone from its Manhattan distance to the entry point,
 * pausing between cells. It then rings unbreakable cells with transparent decoration tiles,
 * injects the fog, runs the resource step and scatters background sprites over cells that hold
 * live blocks. Blocks maps cells to block entities. A block death clears its tiles and entry and
 * collects its resources, and Dispose clears the tilemaps and all of the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helpers;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public class LevelEntity : AbstractDungeon
{
    public IList<ResourceEntity> LevelResources => TakingResource;

    public override bool IsGenerated { get; protected set; }
    public override bool IsPrepared { get; protected set; }
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action<BlockEntity> OnDestroyBlock = _ => { };

    private ILevelGenerator LevelGenerator = new LevelGenerator();
    
    private IResourceClusterGenerator ClusterGenerator;
    
    /// <summary>
    /// Collects resources dropped by destroyed blocks. Dispose disposes and clears them.
    /// </summary>
    private IList<ResourceEntity> TakingResource = new List<ResourceEntity>();

    private IDictionary<Vector3Int, BlockEntity> Blocks = new Dictionary<Vector3Int, BlockEntity>();
    
    private IList<SpriteRenderer> GeneratedBackground = new List<SpriteRenderer>();

    public IList<Vector3Int> PlacedBlocksMeta = new List<Vector3Int>();
    
    private LevelDescription Description;
    
    private Grid CurrentGrid;
    private Tilemap Tilemap;
    private Tilemap DecorationTilemap;
    private Tilemap BackgroundTilemap;

    private Vector3Int DungeonSpawnPoint;
    /// <summary>
    /// Updated in CheckDistance and used as the target when a destroyed block hands out its
    /// resources.
    /// </summary>
    private Vector3 PlayerPosition;

    private InjectedCreatingPrefabsFactory Factory;
    private GizmosRender Render;
    private ILevelFog LevelFog;

    public LevelEntity(LevelDescription description,
        Tilemap worldCollisionTilemap,
        Tilemap worldBackgroundTilemap,
        Tilemap worldDecorationTilemap,
        Vector3Int dungeonEntryPoint, GizmosRender render, InjectedCreatingPrefabsFactory factory) : base(
        worldCollisionTilemap, description, render, dungeonEntryPoint)
    {
        Description = description;
        DungeonSpawnPoint = dungeonEntryPoint;
        Factory = factory;
        Render = render;
        Tilemap = worldCollisionTilemap;
        BackgroundTilemap = worldBackgroundTilemap;
        DecorationTilemap = worldDecorationTilemap;
    }

    public override async Task Prepare(CancellationToken token)
    {
        // The base preparation completes before the scans here, which read the inherited
        // UnbreakableBlocksMeta and point positions.
        await base.Prepare(token);

        await PrepareBlocksMeta();
        await PrepareClustersMeta(token, Description.TimeBetweenGenerateResources);

        IsPrepared = true;
    }

    public override async Task Generate(CancellationToken token)
    {
        // Set before any work, so it reads true while generation is still running and after a
        // cancelled run.
        IsGenerated = true;
        // A cancelled token makes the inner Task.Delay throw, which skips the fog, resources and
        // background steps.
        await GenerateBlocks(token, Description.TimeBetweenGenerateBlocks);
        
        Factory.Inject(LevelFog);      
        
        await GenerateResources(token, Description.TimeBetweenGenerateResources);

        // Runs last because sprite placement looks up entries in Blocks.
        InstantiateBackTileset();
    }

    private void OnBlockBreakable(IDamagable block)
    {
        // Detaches first, so a second death report for the same block does not run this again.
        block.OnDeath -= OnBlockBreakable;

        if (block is not BlockEntity blockEntity)
        {
            return;
        }

        OnDestroyBlock(blockEntity);
        
        // The cell is found by reverse lookup and must be read before the entry is removed.
        var currentBlockWorldPoint = GetBlockCell(blockEntity);

        SetTile(currentBlockWorldPoint, null);
        Blocks.Remove(currentBlockWorldPoint);
        
        // Resources are read before Dispose, using the latest player position.
        var takingResources = blockEntity.GetResource(PlayerPosition, 0);
        blockEntity.Dispose();
        
        if (takingResources != null)
        {
            TakingResource.AddRange(takingResources);
        }
    }

    /// <summary>
    /// Manhattan distance on x and y that ignores z. For example, (3,-4,0) gives 7.
    /// </summary>
    private int GetAbsoluteDistance(Vector3Int difference)
    {
        return Mathf.Abs(difference.x) + Mathf.Abs(difference.y);
    }

    private Vector3Int GetBlockCell(BlockEntity block)
    {
        // Linear scan over Blocks. An unregistered block yields the default key, cell (0,0,0).
        return Blocks.FirstOrDefault(x => x.Value == block).Key;
    }

    /// <summary>
    /// Places BackgroundObjectsCount random sprites under the background tilemap, each on a cell
    /// that holds a block with positive health.
    /// </summary>
    public void InstantiateBackTileset()
    {
        if (Description.BackgroundObjectsTilesetSheets == null || Description.BackgroundObjectsTilesetSheets.Length <=
            0)
        {
            return;
        }
        
        var paddingToDungeon = Vector3Int.one * 2;
        // z is zeroed so only x and y are padded by two cells.
        paddingToDungeon.z = 0;
        
        var firstPVec = StartPointPosition + paddingToDungeon;
        var lastPVec = EndPointPosition - paddingToDungeon;

        for (int i = 0; i < Description.BackgroundObjectsCount; i++)
        {
            var spriteContext = Description.BackgroundObjectsTilesetSheets[
                UnityEngine.Random.Range(0, Description.BackgroundObjectsTilesetSheets.Length)];

            var spriteGameObject = new GameObject(spriteContext.name + " tile")
                .AddComponent<SpriteRenderer>();

            spriteGameObject.transform.parent = BackgroundTilemap.transform;
            spriteGameObject.sprite = spriteContext;
            spriteGameObject.sortingOrder = -4;

            {
                // The int overload of Random.Range excludes its maximum. With a start of (0,0) and
                // an end of (20,10), x falls in 2..17 and y in 2..7, always on whole units.
                spriteGameObject.transform.localPosition =
                    new Vector3(UnityEngine.Random.Range(firstPVec.x, lastPVec.x),
                        UnityEngine.Random.Range(firstPVec.y, lastPVec.y));
            }

            // Rerolls the position until the decoration cell under the sprite maps to a block
            // whose CurrentHealth is above zero.
            while (!Blocks.ContainsKey(DecorationTilemap.WorldToCell(spriteGameObject.transform.position)) ||
                   Blocks[DecorationTilemap.WorldToCell(spriteGameObject.transform.position)].CurrentHealth <= 0)
            {
                spriteGameObject.transform.localPosition =
                    new Vector3(UnityEngine.Random.Range(firstPVec.x, lastPVec.x),
                        UnityEngine.Random.Range(firstPVec.y, lastPVec.y));
            }


            GeneratedBackground.Add(spriteGameObject);
        }
    }

    /// <summary>
    /// Scans every cell from StartPointPosition inclusive to EndPointPosition exclusive and clears
    /// the per-cell gizmo channels before each cell.
    /// </summary>
    public async Task PrepareBlocksMeta()
    {
        int xPos, yPos;

        for (xPos = StartPointPosition.x; xPos < EndPointPosition.x; xPos++)
        {
            for (yPos = StartPointPosition.y; yPos < EndPointPosition.y; yPos++)
            {
                Render.ClearTempGizmos("unbreakableBlock");
                Render.ClearTempGizmos("checkPointsBlock");

                Render.ClearTempGizmos("currentBlock");
                PrepareInternal(xPos, yPos);
            }
        }

        // The scan itself is synchronous. The single yield comes only after every cell is checked.
        await Task.Yield();
        
        Render.ClearTempGizmos("currentBlock");
        Render.ClearTempGizmos("deniedBlock");
        Render.ClearTempGizmos("acceptBlock");
    }

    private void PrepareInternal(int x, int y)
    {
        var position = new Vector3Int(x, y);

        // Cells that are unbreakable or already placed are skipped, so PlacedBlocksMeta gets no
        // duplicates. Both checks are linear list searches.
        if (UnbreakableBlocksMeta.Contains(position))
        {
            return;
        }
        
        if (PlacedBlocksMeta.Contains(position))
        {
            return;
        }
        
        bool result = LevelGenerator.CanGenerate(StartPointPosition, EndPointPosition, position,
            IsContainsBorder);
        
        if (result)
        {
            PlacedBlocksMeta.Add(position);
        }
    }


    private bool IsContainsBorder(Vector3Int position)
    {
        // On integer cells, a distance below 1 matches only the exact exit or entry cell.
        return UnbreakableBlocksMeta.Contains(position) || 
               Vector3Int.Distance(position, ExitPointPosition) < 1 ||
               Vector3Int.Distance(position, EnterPointPosition) < 1;
    }

    public async Task GenerateBlocks(CancellationToken token, float timeBetweenGenerate)
    {
        var span = TimeSpan.FromSeconds(timeBetweenGenerate);
        var dic = new Dictionary<ZoneDescription, IDictionary<BlockDescription, int>>();

        for (int i = 0; i < UnbreakableBlocksMeta.Count && !token.IsCancellationRequested; i++)
        {
            static void SetTileUnbreakableBlockwithOutParams(Vector3Int cachedPosition, BlockDescription blockDescription)
            { 
                _ = (bool)blockDescription;
            }

            SetTileUnbreakableBlockwithOutParams(UnbreakableBlocksMeta[i], Description.UnbreakableBlockDescription);
        }

        for (int i = 0; i < PlacedBlocksMeta.Count && !token.IsCancellationRequested; i++)
        {
            // Zone choice uses the Manhattan distance from the entry point. A cell at (7,3) with
            // the entry at (1,1) gets distance 8.
            var description = Description.GetZone(GetAbsoluteDistance(PlacedBlocksMeta[i] - EnterPointPosition));

            if (!description)
            {
                // Cells outside every zone's range are logged and skipped without a delay.
                Debug.Log(GetAbsoluteDistance(PlacedBlocksMeta[i] - EnterPointPosition) + " Not contains zone");
                continue;
            }

            var blockDescription = description.GetBlock();
            
            // dic is never filled, so the zone texts stay empty.
            Render.SetText(description, Tilemap.GetCellCenterWorld(
                PlacedBlocksMeta[i]) + Vector3.up * 10,
                dic.TryGetValue(description, out var counts)
                    ? string.Join("\n", counts.Select(kvp => kvp.Key.name + ": " + kvp.Value))
                    : string.Empty);
            
            
            // Waits once per cell that has a zone, so 1000 such cells at 0.01 s take at least
            // about 10 s.
            await Task.Delay(span, token);
        }

        foreach (var vector3Int in UnbreakableBlocksMeta)
        {
            // Visits the 3x3 neighbourhood of each unbreakable cell, including the cell itself.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    var cachedPosition = vector3Int + new Vector3Int(x, y);
                    // Skips cells left of EnterPointPosition.x+1, and cells on the exit row at or
                    // right of the exit column. With the entry at x 0, every cell with x below 1
                    // is skipped.
                    if (cachedPosition.x < EnterPointPosition.x + 1 || (cachedPosition.y == ExitPointPosition.y && cachedPosition.x>= ExitPointPosition.x))
                    {
                        continue;
                    }

                    // A transparent tile goes only on cells that are not the entry, the exit or an
                    // unbreakable cell, and that have no block and no tile on either tilemap.
                    if (!IsContainsBorder(cachedPosition) && !Blocks.ContainsKey(cachedPosition) &&
                        !Tilemap.HasTile(cachedPosition) && !DecorationTilemap.HasTile(cachedPosition))
                    {
                        DecorationTilemap.SetTile(cachedPosition, Description.TransparentBlockTile);
                        Render.AddTempTilemapGizmos("outline",
                            cachedPosition, Vector3.one, Color.magenta);
                    }
                }
            }
        }
    }

    public async Task PrepareClustersMeta(CancellationToken token, float timeBetweenGenerate)
    {
        // The cluster generator is created once and reused on later calls.
        if (ClusterGenerator == null)
        {
            ClusterGenerator = new ClusterGeneratorVisitor(EnterPointPosition, Render);
        }


        var span = TimeSpan.FromSeconds(timeBetweenGenerate);

        var list = new List<ZoneDescription>(Description.SpawningDescriptions.Where(x => x));
        // Non-null zones are ordered by range width, narrowest first, so [5,10] comes before
        // [0,20]. List.Sort is unstable, so zones of equal width may come in any order.
        list.Sort((first, second) =>
        {
            var firstRange = first.MaxDistanceFromEnterPoint - first.MinDistanceFromEnterPoint;
            var secondRange = second.MaxDistanceFromEnterPoint - second.MinDistanceFromEnterPoint;

            if (firstRange > secondRange)
            {
                return 1;
            }

            if (secondRange > firstRange)
            {
                return -1;
            }

            return 0;
        });
        
        var random = new System.Random();
    }

    public async Task GenerateResources(CancellationToken token, float timeBetweenGenerate)
    {
        var span = TimeSpan.FromSeconds(timeBetweenGenerate);

        var list = new List<ZoneDescription>(Description.SpawningDescriptions.Where(x => x));
        // Same width ordering as PrepareClustersMeta.
        list.Sort((first, second) =>
        {
            var firstRange = first.MaxDistanceFromEnterPoint - first.MinDistanceFromEnterPoint;
            var secondRange = second.MaxDistanceFromEnterPoint - second.MinDistanceFromEnterPoint;

            if (firstRange > secondRange)
            {
                return 1;
            }

            if (secondRange > firstRange)
            {
                return -1;
            }

            return 0;
        });

        Debug.Log("All resources generated");
    }

    public void SetTile(Vector3Int position, TileBase tile)
    {
        // Unity's implicit bool treats destroyed tilemaps as false, so teardown skips them.
        if (Tilemap)
        {
            // The collision tilemap receives TransparentBlockTile for any non-null tile, so
            // collision does not depend on the visual tile. Null clears the cell on both tilemaps.
            Tilemap.SetTile(position, tile == null ? null : Description.TransparentBlockTile);
            Tilemap.RefreshTile(position);
        }

        if (DecorationTilemap)
        {
            DecorationTilemap.SetTile(position, tile);
            DecorationTilemap.RefreshTile(position);
        }
    }
    
    public Vector3Int GetCellPosition(Vector3 position)
    {
        // Cell conversions use the collision tilemap's grid.
        return Tilemap.WorldToCell(position);
    }
    
    public Vector3 GetWorldPosition(Vector3Int cellPosition)
    {
        return Tilemap.GetCellCenterWorld(cellPosition);
    }

    public Vector3 GetWorldPosition(BlockEntity block)
    {
        // A block that is not in Blocks resolves to the centre of cell (0,0,0).
        return GetWorldPosition(GetBlockCell(block));
    }

    public bool TryGetBlock(Vector3Int position, out BlockEntity blockEntity)
    {
        return Blocks.TryGetValue(position, out blockEntity);
    }

    public override void Dispose()
    {
        LevelFog = null;

        // Detaching before Dispose keeps OnBlockBreakable from running for these blocks and
        // editing Blocks while it is being enumerated.
        foreach (var block in Blocks)
        {
            block.Value.OnDeath -= OnBlockBreakable;

            block.Value.Dispose();
            if (Tilemap)
            {
                Tilemap.SetTile(block.Key, null);
            }
        }

        Blocks.Clear();

        foreach (var resource in TakingResource)
        {
            resource.Dispose();
        }

        for (int i = 0; i < UnbreakableBlocksMeta.Count; i++)
        {
            SetTile(UnbreakableBlocksMeta[i], null);
            // Once the background tilemap is gone, the loop stops at the first cell.
            if (!BackgroundTilemap)
            {
                break;
            }

            BackgroundTilemap.SetTile(UnbreakableBlocksMeta[i], null);
        }

        for (int i = 0; i < Blocks.Values.Count; i++)
        {
            Blocks.Values.ElementAt(i).Dispose();
        }

        for (int i = 0; i < PlacedBlocksMeta.Count; i++)
        {
            // The loop stops as soon as any of the three tilemaps has been destroyed.
            if (!BackgroundTilemap || !Tilemap || !DecorationTilemap)
            {
                break;
            }

            SetTile(PlacedBlocksMeta[i], null);
            BackgroundTilemap.SetTile(PlacedBlocksMeta[i], null);
            if (DecorationTilemap)
            {
                // Clears decoration in a 5x5 area centred on each placed cell.
                for (int x = -2; x <= 2; x++)
                {
                    for (int y = -2; y <= 2; y++)
                    {
                        var cachedPosition = PlacedBlocksMeta[i] + new Vector3Int(x, y);
                        DecorationTilemap.SetTile(cachedPosition, null);
                    }
                }
            }
        }

        for (int i = 0; i < GeneratedBackground.Count; i++)
        {
            // Sprites already destroyed elsewhere test false and are skipped.
            if (GeneratedBackground[i])
            {
                Object.Destroy(GeneratedBackground[i].gameObject);
            }
        }

        for (int i = 0; i < TakingResource.Count; i++)
        {
            TakingResource[i].Dispose();
        }

        TakingResource.Clear();
        UnbreakableBlocksMeta.Clear();
        Blocks.Clear();
        PlacedBlocksMeta.Clear();
        GeneratedBackground.Clear();
    }

    public void NotifyShowPosition(Vector3 position)
    {
       // LevelFog is nulled in Dispose, so this does nothing after teardown.
       LevelFog?.NotifyVisible(position);
    }

    public void ShowAllBlocks()
    {
        foreach (var block in Blocks)
        {
            block.Value.DebugBlock();
        }
    }

    public override void CheckDistance(Vector3 playerPosition)
    {
        base.CheckDistance(playerPosition);
        PlayerPosition = playerPosition;
    }

    private bool IsOut(Vector3Int position)
    {
        // True only when both axes are near an endpoint: y within one cell of the entry or exit
        // row, and x within one cell of the entry or exit column. With the entry at (0,0) and the
        // exit at (20,5), (1,4) is out, while (10,4) is not.
        return IsOutByY(position) && IsOutByX(position);
    }

    private bool IsOutByY(Vector3Int position)
    {
        if (Math.Abs(position.y - EnterPointPosition.y) > 1)
        {
            return Math.Abs(position.y - ExitPointPosition.y) <= 1;
        }

        return true;
    }

    private bool IsOutByX(Vector3Int position)
    {
        if (Math.Abs(position.x - EnterPointPosition.x) > 1)
        {
            return Math.Abs(position.x - ExitPointPosition.x) <= 1;
        }

        return true;
    }
}
