/*
 * Builds and runs one dungeon branch on shared Unity tilemaps from biome metadata: block cells,
 * resources, relics, voids, an optional bridged "wow" location or wow room, filler tiles around
 * unbreakable blocks, and scattered background sprites. InitMeta must run before Init, because
 * Init and every reader it calls use the stored metadata, description and spawn settings. Init
 * then fills the shared Blocks, AllTileEntities and cell lists in a fixed order, and later steps
 * read what earlier ones placed. OnBlockDeath is the single path for removing a block, both during
 * generation and in play, and it writes the result back into the metadata grid. SetHero must be
 * called before Tick, and Dispose tears down everything the branch placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxmeviaTools.Utility.ExtensionMethods;
using UnityEngine;
using UnityEngine.Tilemaps;
using Random = UnityEngine.Random;

/// <summary>
/// Owns every block it creates: each BlockEntity is subscribed to OnBlockDeath on creation and
/// unsubscribed when it dies or when the branch is disposed.
/// </summary>
public class DungeonBranchEntity
{
    /// <summary>
    /// Number of counted cells the generation loops process before yielding for AwaitingSpan, so a
    /// large grid is built in small slices.
    /// </summary>
    private const int AwaitedBlocksCount = 3;
    private const int AwaitedBackgroundCount = 1;
    /// <summary>
    /// Also used as a plain millisecond count: Task.Delay(AwaitedAroundBlocksCount, token) waits 10
    /// ms before the wow content may be revealed.
    /// </summary>
    private const int AwaitedAroundBlocksCount = 10;
    /// <summary>
    /// The bridge loop runs from 0 to this value inclusive, so the bridge is 6 columns wide, and
    /// WowLocationStartPosition lands one column past it.
    /// </summary>
    private const int WowLocationBridgeBlocksQuantity = 5;

    /// <summary>
    /// Derived from the size tag's asset name with "RoomSize" removed, e.g. "RoomSizeMedium" gives
    /// "Medium" and so DungeonSize.Medium; "Short" maps to Small, and any unknown name also falls
    /// back to Small.
    /// </summary>
    public virtual DungeonSize Size
    {
        get
        {
            string sizeName = Metadata.SizeTag.name.Replace("RoomSize", string.Empty);

            DungeonSize rez = sizeName switch
            {
                "Short" => DungeonSize.Small,
                "Medium" => DungeonSize.Medium,
                "Large" => DungeonSize.Large,
                _ => DungeonSize.Small,
            };
            return rez;

        }
    }

    public BiomeMetadata BiomeMetadata => Metadata;
    public BiomeDescription BiomeDescription => Description;
    public virtual bool IsContainsWowContent { get; private set; }
    public virtual bool IsContainsRelic { get; private set; }
    public Vector3Int RelicPosition { get; private set; }
    /// <summary>
    /// Returns the running total for a tag, or 0 when the tag was never registered, because
    /// TryGetValue leaves count at its default on a miss.
    /// </summary>
    public virtual int this[ResourceTag tag]
    {
        get { Resources.TryGetValue(tag, out int count); return count; }
    }

    public Vector2 StartPosition { get; protected set; }
    public Vector2 EndPosition { get; protected set; }
    public Vector2 EnterPosition { get; protected set; }
    public Vector3Int EndPositionTile { get; protected set; }
    public Vector3Int StartPositionTile { get; protected set; }
    public Vector3 ExitPosition { get; protected set; }

    /// <summary>
    /// Each event starts with an empty delegate, so raising it never needs a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action OnChangeGameZone = delegate { };
    public event Action OnExitFromDungeon = delegate { };
    public event Action<BlockEntity> OnDestroyBlock = delegate { };
    public event Action<DungeonBranchEntity> OnEnterToDungeon = delegate { };

    private IUnitEntity Player;
    private AbstractDungeon NextLevelEntity;
    protected GizmosRender Render;
    private CancellationTokenSource CancellationTokenSource;
    protected InjectedCreatingPrefabsFactory Factory;
    protected Tilemap World;
    protected Tilemap Background;
    protected Tilemap Decoration;
    private TileBase TransparentTile;

    private BiomeMetadata Metadata;
    private BiomeDescription Description;
    private BiomeSpawnSettings SpawnSettings;
    
    /// <summary>
    /// Cells holding unbreakable blocks, including those added for the bridge and the wow rooms;
    /// SetAround walks this list to place filler tiles.
    /// </summary>
    public IList<Vector3Int> UnbreakableBlocksMeta = new List<Vector3Int>();
    /// <summary>
    /// Cells inside the playable area: breakable blocks plus open cells (grid code 9 and wow-room
    /// cells). Relic placement, void checks and background sprite placement all test membership
    /// here.
    /// </summary>
    public IList<Vector3Int> PlacedBlocksMeta = new List<Vector3Int>();
    
    /// <summary>
    /// Only live blocks are kept here; OnBlockDeath removes entries, so a missing key means the
    /// cell has no block right now.
    /// </summary>
    protected IDictionary<Vector3Int, BlockEntity> Blocks = new Dictionary<Vector3Int, BlockEntity>();
    /// <summary>
    /// Every tile entity the fog sees, both blocks and VoidEntity cells; it is passed to the fog at
    /// Init.
    /// </summary>
    protected IDictionary<Vector3Int, IDungeonTileEntity> AllTileEntities = new Dictionary<Vector3Int, IDungeonTileEntity>();
    /// <summary>
    /// Filler cells written by SetAround, kept so Dispose can clear exactly those Decoration tiles.
    /// </summary>
    private IList<Vector3Int> AroundTiles = new List<Vector3Int>();

    private IList<SpriteRenderer> GeneratedBackground = new List<SpriteRenderer>();

    private int CurrentLevelIndex = -1;
    protected ILevelFog Fog;


    /// <summary>
    /// Pause used between generation slices, 5 ms.
    /// </summary>
    protected TimeSpan AwaitingSpan = TimeSpan.FromSeconds(0.005f);


    protected FadeRoomBackground WowLocation;
    protected IList<ResourceEntity> LevelResourcesList;
    private ResourceEntity WowLocationResource;


    private bool isEndDungeon;

    private bool isStartDungeon;

    /// <summary>
    /// Per-tag resource totals: SpawnResource adds each block's count and OnBlockDeath subtracts it
    /// again when a block holding that resource dies.
    /// </summary>
    private IDictionary<ResourceTag, int> Resources = new Dictionary<ResourceTag, int>();

    /// <summary>
    /// Becomes true only when Init finishes without an exception; until then OnBlockDeath does not
    /// raise OnDestroyBlock.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Cell where the wow content begins: after the bridge for a wow location, or the branch exit
    /// cell for a wow room. A block dying on this cell reveals the wow content.
    /// </summary>
    public Vector3Int WowLocationStartPosition;

    /// <summary>
    /// Set only by ReadWowLocation; Tick uses it to limit fog reveal to the area left of the wow
    /// location.
    /// </summary>
    private bool IsWowLocation;

    /// <summary>
    /// Stores the shared tilemaps and factory. Metadata is not set here, so InitMeta has to run
    /// before Init.
    /// </summary>
    public DungeonBranchEntity(
        IList<ResourceEntity> levelResourcesList,
        Vector3 startPosition,
        GizmosRender render,
        InjectedCreatingPrefabsFactory factory,
        TileBase transparentTile,
        Tilemap worldCollision,
        Tilemap background,
        Tilemap decoration)
    {
        LevelResourcesList = levelResourcesList;
        StartPosition = startPosition;
        World = worldCollision;
        Background = background;
        Decoration = decoration;
        Factory = factory;
        CurrentLevelIndex = 0;
        Render = render;
        CancellationTokenSource = new CancellationTokenSource();
        TransparentTile = transparentTile;
        _ = Application.isPlaying;
    }

    /// <summary>
    /// Metadata and Description are kept from the first call and ignored on later ones, while
    /// SpawnSettings is replaced every time.
    /// </summary>
    public void InitMeta(BiomeMetadata metadata, BiomeSpawnSettings biomeDescription)
    {
        if (Metadata == null)
        {
            Metadata = metadata;
        }

        if (Description == null)
        {
            Description = biomeDescription.Biome;
        }

        SpawnSettings = biomeDescription;
    }

    /// <summary>
    /// Generation order matters: positions come first, then blocks, which resources, relics and
    /// voids look up; wow content replaces cells near the exit; and filler and background run last
    /// because they read the finished cell lists.
    /// </summary>
    public virtual async Task Init(CancellationToken token)
    {
        try
        {
            // StartPosition is a world point; every later grid offset is added to this cell.
            Vector3Int startPos = World.WorldToCell(StartPosition);
            GetPoints(startPos);
            // The fog receives the same AllTileEntities dictionary that the later steps keep
            // filling.
            Fog = new LevelAroundRenderingFog(AllTileEntities, startPos.x, Decoration);
            StartPositionTile = GetCellPosition(StartPosition);
            EndPositionTile = GetCellPosition(EndPosition);

            PlacedBlocksMeta = PlacedBlocksMeta ?? new List<Vector3Int>();

            // The enter cell gets its own breakable block unless the grid already marks it 9
            // (open). ReadBlocks then skips that cell because Blocks already contains it.
            if (Metadata.Blocks[0, Metadata.EnterHeight] != 9)
            {
                AddBlock(
                    PlacedBlocksMeta,
                    GetCellPosition(EnterPosition),
                    Description.EnterToDungeonBlock,
                    Description.HPBlock1);
            }

            // Cell used as the distance origin for relic zones and for the zone gizmos below.
            Vector3Int enter = GetCellPosition(EnterPosition);
            Background.SetTile(GetCellPosition(EnterPosition), Description.BackgroundTile);
            await ReadBlocks(startPos, token);
            ReadResources(startPos);
            ReadRelics(enter);

            // The wow location and wow rooms are read before voids so that ReadVoids only acts on
            // cells still listed as placed.
            await ReadWowLocation(token);
            await ReadWowRooms(token);
            ReadVoids(startPos);
            await SetAround(token);
            await SetBackground(token);
            Render.AddTempTilemapGizmos("enter", GetCellPosition(EnterPosition), Vector3.one, Color.cyan);

            // Debug text listing the size, each room and a per-zone count: the summed Count of
            // blocks with positive health minus the zone's voids. For example, counts 10 and 5
            // with 3 voids give "12blocks".
            string data = string.Empty;
            data += Size.ToString() + "\n";
            for (int j = 0; j < Metadata.Rooms.Length; j++)
            {
                data += "Room " + j + ": " + Metadata.Rooms[j].GridName + (Metadata.Rooms[j].IsReflect ? " (Reflect)" : string.Empty) + "\n";
            }
            for (int j = 0; j < Metadata.Zones.Length; j++)
            {
                data += Metadata.Zones[j].Name
                + ": " + (Metadata.Zones[j].Blocks.Where(x => x != null && x.BlockHealth > 0).Sum(b => b.Count) - (Metadata.Zones[j].Voids != null && Metadata.Zones[j].Voids.Positions != null ? Metadata.Zones[j].Voids.Positions.Count : 0))
                + "blocks\n";
            }

            Render.AddText("rooms", EnterPosition + Vector2.left + Vector2.left, data);

            // Zone gizmos use the same squared-distance band as ReadRelics. For
            // DistanceFromEnterPoint (2,4), an offset of (3,1) has sqrMagnitude 10, which lies
            // between 4 and 16, so that cell is drawn.
            for (int z = 0; z < Description.Zones.Length; z++)
            {
                Color color = new Color(Random.value, Random.value, Random.value);
                for (int i = 0; i < PlacedBlocksMeta.Count; i++)
                {
                    // Cells past the wow start column belong to the wow content and are left out
                    // of the zone display.
                    if (IsContainsWowContent)
                    {
                        if (PlacedBlocksMeta[i].x > WowLocationStartPosition.x)
                        {
                            continue;
                        }
                    }

                    Vector3Int sqrDistance = enter - PlacedBlocksMeta[i];
                    if (sqrDistance.sqrMagnitude >= Description.Zones[z].DistanceFromEnterPoint.x * Description.Zones[z].DistanceFromEnterPoint.x &&
                        sqrDistance.sqrMagnitude <= Description.Zones[z].DistanceFromEnterPoint.y * Description.Zones[z].DistanceFromEnterPoint.y)
                    {
                        Render.AddTempTilemapGizmos(Description.Zones[z].name, PlacedBlocksMeta[i], Vector3.one, color);
                    }
                }
            }

            // When the enter cell has no collision tile, the fog is opened there right away.
            if (!World.HasTile(GetCellPosition(EnterPosition)))
            {
                Fog.NotifyVisible(EnterPosition);
            }

            if (WowLocation)
            {
                Render.AddTempTilemapGizmos("enterDungeonBranchEntity",
                    GetCellPosition(WowLocationStartPosition),
                    Vector3.one,
                    Color.blue);
            }

            isInit = true;
        }
        catch (Exception e)
        {
            if (e is not TaskCanceledException and not OperationCanceledException)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    /// <summary>
    /// All three points are cell centres offset from the start cell by metadata values; the enter
    /// point always lies in column 0, at EnterHeight.
    /// </summary>
    protected void GetPoints(Vector3Int startPos)
    {
        EndPosition = World.GetCellCenterWorld(startPos + (Vector3Int)Metadata.Size);
        ExitPosition = World.GetCellCenterWorld(startPos + (Vector3Int)Metadata.ExitPos);
        EnterPosition = World.GetCellCenterWorld(startPos + new Vector3Int(0, Metadata.EnterHeight));
    }

    /// <summary>
    /// Both loops use &lt;=, so the grid read is (Size.x+1) by (Size.y+1) and Metadata.Blocks must
    /// be at least that large. Code 1 gives an unbreakable block, 4/5/6 give the first, second and
    /// third breakable block with matching HP, and 9 gives an open cell with both tiles cleared.
    /// </summary>
    protected async Task ReadBlocks(Vector3Int startPos, CancellationToken token)
    {
        int awaitedBlocks = 0;
        string data = string.Empty;
        for (int x = 0; x <= Metadata.Size.x; x++)
        {
            for (int y = 0; y <= Metadata.Size.y; y++)
            {
                token.ThrowIfCancellationRequested();
                awaitedBlocks++;
                data += Metadata.Blocks[x, y].ToString();
                Vector3Int position = startPos + new Vector3Int(x, y);

                // Cells that already have a block, such as the enter block added by Init, are left
                // as they are.
                if (!Blocks.ContainsKey(position))
                {
                    switch (Metadata.Blocks[x, y])
                    {
                        // Empty cells get neither background nor a yield, because continue skips
                        // the rest of the iteration.
                        case 0:
                            Render.AddTempTilemapGizmos("emptyBlock", position, Vector3.one, Color.white);
                            continue;

                        case 1:
                            AddBlock(UnbreakableBlocksMeta, position, Description.UnbreakableBlock, -1);
                            break;

                        case 4:
                            AddBlock(PlacedBlocksMeta, position, Description.FirstBlock, Description.HPBlock1);
                            break;

                        case 5:
                            AddBlock(PlacedBlocksMeta, position, Description.SecondBlock, Description.HPBlock2);
                            break;

                        case 6:
                            AddBlock(PlacedBlocksMeta, position, Description.ThirdBlock, Description.HPBlock3);
                            break;
                        
                        case 9:
                            PlacedBlocksMeta.Add(position);
                            Decoration.SetTile(position, null);
                            World.SetTile(position, null);
                            break;
                    }

                    // Background is laid only up to the exit column; anything to the right belongs
                    // to the wow content.
                    if (position.x <= GetCellPosition(ExitPosition).x)
                    {
                        Background.SetTile(position, Description.BackgroundTile);
                    }

                    if (awaitedBlocks == AwaitedBlocksCount)
                    {
                        await Task.Delay(AwaitingSpan, token);
                        awaitedBlocks = 0;
                    }
                }
            }

            data += "\n";
        }
    }

    /// <summary>
    /// Adding a second block on an occupied cell throws, since Dictionary.Add rejects duplicate
    /// keys, so callers check Blocks or destroy the old block first. The collision map gets the
    /// transparent tile and the visible block goes on Decoration.
    /// </summary>
    protected void AddBlock(IList<Vector3Int> blocksList, Vector3Int position, BlockDescription block, int hp)
    {
        blocksList.Add(position);
        World.SetTile(position, TransparentTile);
        Decoration.SetTile(position, block.BlockTile);
        BlockEntity blockEntity = new BlockEntity(block, hp, position, Decoration, Render, Factory);
        Blocks.Add(position, blockEntity);
        AllTileEntities.Add(
            position,
            blockEntity);
        // This subscription is what lets a dying block reach OnBlockDeath; the handler removes it
        // again.
        Blocks[position].OnDeath += OnBlockDeath;
    }

    /// <summary>
    /// Each zone is expected to hold the base resource at index 0 and the rare one at index 1.
    /// </summary>
    protected void ReadResources(Vector3Int startPos)
    {
        for (int z = 0; z < Metadata.Zones.Length; z++)
        {
            ResourceMetadata baseResource = Metadata.Zones[z].Resources[0];
            ResourceMetadata rareResource = Metadata.Zones[z].Resources[1];
            SpawnResource(baseResource, startPos, Description.BaseResType);
            SpawnResource(rareResource, startPos, Description.RareResType);
        }
    }

    /// <summary>
    /// Receives the enter cell from Init and measures zone distances from it. Only one relic is
    /// placed per branch, because the zone loop stops after the first success.
    /// </summary>
    protected void ReadRelics(Vector3Int startPos)
    {
        bool resourceCreated = false;
        for (int z = 0; z < Metadata.Zones.Length; z++)
        {
            if (!string.IsNullOrWhiteSpace(Metadata.Zones[z].RelicName))
            {
                Debug.Log(Metadata.Name + " " + Metadata.Zones[z].RelicName);
                // A shuffled copy lets the relic land on a random eligible cell without reordering
                // PlacedBlocksMeta itself.
                List<Vector3Int> placedBlocksMeta = new List<Vector3Int>(PlacedBlocksMeta);
                placedBlocksMeta.Randomize();
                for (int i = 0; i < placedBlocksMeta.Count; i++)
                {
                    if (placedBlocksMeta[i] == GetCellPosition(EnterPosition))
                    {
                        continue;
                    }

                    // A cell qualifies when its squared distance from the enter cell lies within
                    // the zone's band and it holds a block with no resource yet.
                    Vector3Int metaPosition = startPos - placedBlocksMeta[i];
                    if (metaPosition.sqrMagnitude >= Description.Zones[z].DistanceFromEnterPoint.x *
                        Description.Zones[z].DistanceFromEnterPoint.x
                        && metaPosition.sqrMagnitude <= Description.Zones[z].DistanceFromEnterPoint.y *
                        Description.Zones[z].DistanceFromEnterPoint.y && Blocks.ContainsKey(placedBlocksMeta[i])
                        && !Blocks[placedBlocksMeta[i]].ContainsResource)
                    {
                        for (int j = 0; j < Description.Relics.Length; j++)
                        {
                            if (Description.Relics[j].Name.Equals(Metadata.Zones[z].RelicName))
                            {
                                Blocks[placedBlocksMeta[i]].SetResource(Description.Relics[j], 1, true);
                                // Clearing the name in the shared metadata means the relic is not
                                // placed again when the metadata is reused.
                                Metadata.Zones[z].RelicName = string.Empty;
                                resourceCreated = true;
                                IsContainsRelic = true;
                                RelicPosition = placedBlocksMeta[i];
                                break;
                            }
                        }
                    }
                }

                if (resourceCreated)
                {
                    break;
                }

                Debug.LogError($"Attetion Generation: В биоме {Metadata.Name} в зоне {Metadata.Zones[z].Name} должна была загенерироваться реликвия {Metadata.Zones[z].RelicName}, но для нее нет места!");
            }
        }
    }

    /// <summary>
    /// Positions are offsets from startPos, and PosCounts is read at the same index. The tag is
    /// registered with 0 even when no block accepts anything. Cells with no block or with an
    /// existing resource are skipped, and their count is not added.
    /// </summary>
    protected void SpawnResource(ResourceMetadata metadata, Vector3Int startPos, DraggingResourceDescription resource)
    {
        if (metadata != null && metadata.Positions != null)
        {
            if (!Resources.ContainsKey(metadata.Tag))
            {
                Resources.Add(metadata.Tag, 0);
            }

            for (int i = 0; i < metadata.Positions.Count; i++)
            {
                Vector3Int blockPos = (Vector3Int)metadata.Positions[i] + startPos;
                if (Blocks.ContainsKey(blockPos) && !Blocks[blockPos].ContainsResource)
                {
                    Blocks[blockPos].SetResource(resource, metadata.PosCounts[i], true);
                    Resources[metadata.Tag] += metadata.PosCounts[i];
                }
            }
        }
    }

    /// <summary>
    /// A void only applies to a cell listed as placed and not the enter cell. Any block there is
    /// destroyed through OnBlockDeath, which also clears its tiles and marks the grid cell 9,
    /// before the cell gets a VoidEntity.
    /// </summary>
    protected void ReadVoids(Vector3Int startPos)
    {
        for (int z = 0; z < Metadata.Zones.Length; z++)
        {
            if (Metadata.Zones[z].Voids != null && Metadata.Zones[z].Voids.Positions != null)
            {
                for (int i = 0; i < Metadata.Zones[z].Voids.Positions.Count; i++)
                {
                    Vector3Int blockPos = (Vector3Int)Metadata.Zones[z].Voids.Positions[i] + startPos;
                    if (PlacedBlocksMeta.Contains(blockPos) && blockPos != GetCellPosition(EnterPosition))
                    {
                        if (Blocks.ContainsKey(blockPos))
                        {
                            OnBlockDeath(Blocks[blockPos]);
                        }

                        // Removing before Add avoids a duplicate-key exception; this matters when
                        // the block was not removed first, for example when the cell was open.
                        AllTileEntities.Remove(blockPos);
                        AllTileEntities.Add(blockPos, new VoidEntity(TransparentTile, Decoration, blockPos));
                        Render.AddTempTilemapGizmos("void", blockPos, Vector3.one, Color.magenta);
                    }
                }

                if (Metadata.Zones[z].Voids.Positions.Count > 0)
                {
                    Render.AddText("void", World.GetCellCenterWorld(startPos + (Vector3Int)Metadata.Zones[z].Voids.Positions[0]), Metadata.Zones[z].Voids.Positions.Count.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Runs only when the metadata asks for a wow location and the spawn settings hold one; the
    /// comparison with false uses the Unity object's bool conversion.
    /// </summary>
    protected async Task ReadWowLocation(CancellationToken token)
    {
        if (!Metadata.IsContainsWowLocation || SpawnSettings.WowLocation == false)
        {
            return;
        }

        IsWowLocation = true;

        int awaitedBlocks = 0;
        if (SpawnSettings.WowLocation.Enters == null)
        {
            Debug.LogError(SpawnSettings.WowLocation.name + " не имеет входа!");
        }

        Vector3Int exitNormalized = GetCellPosition(ExitPosition);

        // When the location was opened in an earlier run, the exit block is destroyed before the
        // bridge is built.
        if (Metadata.IsWowLocationOpened && Blocks.ContainsKey(exitNormalized))
        {
            OnBlockDeath(Blocks[exitNormalized]);
        }

        Vector3Int exitBridgeStart = exitNormalized + Vector3Int.right;

        // Each bridge column gets unbreakable blocks above and below. The middle cell is a
        // third-tier breakable block while the location is closed, or an open cell once it is
        // opened.
        for (int bridgeX = 0; bridgeX <= WowLocationBridgeBlocksQuantity; bridgeX++)
        {
            AddBlock(UnbreakableBlocksMeta,
                exitBridgeStart + Vector3Int.right * bridgeX + Vector3Int.up,
                Description.UnbreakableBlock,
                -1);

            if (!Metadata.IsWowLocationOpened)
            {
                AddBlock(PlacedBlocksMeta,
                    exitBridgeStart + Vector3Int.right * bridgeX,
                    Description.ThirdBlock,
                    Description.HPBlock3);
            }
            else
            {
                Background.SetTile(exitBridgeStart + Vector3Int.right * bridgeX,
                    Description.BackgroundTile);
                PlacedBlocksMeta.Add(exitBridgeStart + Vector3Int.right * bridgeX);
            }

            AddBlock(UnbreakableBlocksMeta,
                exitBridgeStart + Vector3Int.right * bridgeX + Vector3Int.down,
                Description.UnbreakableBlock,
                -1);
        }

        // Worked example: exit cell (20,5) gives bridge columns 21 to 26 and
        // WowLocationStartPosition (27,5). Subtracting Enters[0] then places the room so that its
        // entrance cell sits on that start cell.
        exitNormalized.x += WowLocationBridgeBlocksQuantity + 1;
        WowLocationStartPosition = exitNormalized;
        Vector3Int startPos = exitNormalized - SpawnSettings.WowLocation.Enters[0];
        Background.SetTile(startPos, Description.BackgroundTile);
        Decoration.SetTile(startPos, null);
        PlacedBlocksMeta.Add(startPos);
        ResourceEntity resource = null;
        IsContainsWowContent = true;
        for (int x = 0; x < SpawnSettings.WowLocation.Size.x; x++)
        {
            for (int y = 0; y < SpawnSettings.WowLocation.Size.y; y++)
            {
                token.ThrowIfCancellationRequested();

                Vector3Int blockPos = startPos + new Vector3Int(x, y);

                // Room code 1 adds an unbreakable block unless one is already there, 9 makes an
                // open cell, and 7 is the relic slot. Only newly added blocks count toward the
                // yield.
                if (SpawnSettings.WowLocation.RoomData[x, y] == 1 && !Blocks.ContainsKey(blockPos))
                {
                    AddBlock(UnbreakableBlocksMeta, blockPos, Description.UnbreakableBlock, -1);

                    awaitedBlocks++;
                }

                if (SpawnSettings.WowLocation.RoomData[x, y] == 9)
                {
                    Background.SetTile(blockPos, SpawnSettings.Biome.BackgroundTile);
                    PlacedBlocksMeta.Add(blockPos);
                }

                if (SpawnSettings.WowLocation.RoomData[x, y] == 7)
                {
                    if (SpawnSettings.WowLocation.Relics.Count > 0)
                    {
                        // The relic is created only if it has not been picked up in an earlier
                        // run, and only when its name matches WowLocationRelicName.
                        if (!Metadata.IsPickupingWowLocationResource)
                        {
                            for (int i = 0; i < SpawnSettings.WowLocation.Relics.Count; i++)
                            {
                                if (SpawnSettings.WowLocation.Relics[i].Name.Equals(Metadata.WowLocationRelicName))
                                {
                                    resource = new ResourceEntity(SpawnSettings.WowLocation.Relics[i], Factory);
                                    break;
                                }
                            }

                            if (resource != null)
                            {
                                resource.Generate(blockPos);
                                LevelResourcesList.Add(resource);
                                WowLocationResource = resource;
                            }
                            else
                            {
                                Log.e("Для вау-локации " + SpawnSettings.WowLocation.Name + " реликвия " + Metadata.WowLocationRelicName + " указана для генерации, но ее нет в списке.");
                            }
                        }
                    }

                    Background.SetTile(blockPos, SpawnSettings.Biome.BackgroundTile);
                }

                if (awaitedBlocks == AwaitedBlocksCount)
                {
                    await Task.Delay(AwaitingSpan);
                    awaitedBlocks = 0;
                }
            }
        }

        // Any block on the branch exit is destroyed so that a fresh first-tier block can be added
        // there further down.
        if (Blocks.ContainsKey(GetCellPosition(ExitPosition)))
        {
            OnBlockDeath(Blocks[GetCellPosition(ExitPosition)]);
        }

        if (SpawnSettings.WowLocation.Exits.Count > 0)
        {
            // The room's exit offset is relative to startPos, and that cell is sealed with an
            // unbreakable block.
            Vector3Int exitPosition = GetCellPosition(startPos + SpawnSettings.WowLocation.Exits[0]);
            if (Blocks.ContainsKey(exitPosition))
            {
                OnBlockDeath(Blocks[exitPosition]);
            }

            AddBlock(UnbreakableBlocksMeta, exitPosition, Description.UnbreakableBlock, -1);
        }

        AddBlock(PlacedBlocksMeta, GetCellPosition(ExitPosition), Description.FirstBlock, Description.HPBlock1);
        // The prefab is centred on the room: Size / 2 uses integer division, so a 10x7 room is
        // centred at offset (5,3).
        WowLocation = Factory.Instantiate(SpawnSettings.WowLocation.BackgroundPrefab, World.GetCellCenterWorld(startPos + (Vector3Int)(SpawnSettings.WowLocation.Size / 2)), Quaternion.identity);

        // Picking up the relic through RelicVisible leads to HooverOnOnPicked, which marks it
        // collected in the metadata.
        if (resource != null && WowLocation.TryGetComponent(out RelicVisible relicVisible))
        {
            relicVisible.InitRelic(resource);
            relicVisible.OnScrapResource += HooverOnOnPicked;
        }

        await Task.Delay(AwaitedAroundBlocksCount, token);
        if (Metadata.IsWowLocationOpened)
        {
            WowLocation.Show();
            RemoveFogWowLocation();
        }
    }

    /// <summary>
    /// Detaches from whichever source raised the pickup and records it in the metadata. Wow rooms
    /// (RoomLocationIndex &gt;= 0) use HooverItem or KeyView on the resource view; wow locations
    /// use RelicVisible on the prefab.
    /// </summary>
    void HooverOnOnPicked()
    {
        if (Metadata.RoomLocationIndex >= 0 && WowLocationResource.View.TryGetComponent(out HooverItem hoover))
        {
            hoover.OnPicked -= HooverOnOnPicked;
            CleanUpWowResource();
        }
        else if (Metadata.RoomLocationIndex >= 0 && WowLocationResource.View.TryGetComponent(out KeyView key))
        {
            key.OnPickup -= HooverOnOnPicked;
            CleanUpWowResource();
        }
        else if (WowLocation.TryGetComponent(out RelicVisible s))
        {
            s.OnScrapResource -= HooverOnOnPicked;
            CleanUpWowResource();
        }
    }

    void CleanUpWowResource()
    {
        WowLocationResource = null;
        // The stored flag makes later generation runs skip creating the resource again.
        Metadata.IsPickupingWowLocationResource = true;
    }

    /// <summary>
    /// Places a wow room directly at the branch exit with no bridge. The index must fall inside
    /// WowRooms, and the room's size tag must equal the branch's tag, otherwise an error is logged
    /// and nothing is placed.
    /// </summary>
    private async Task ReadWowRooms(CancellationToken token)
    {
        if (Metadata.RoomLocationIndex < 0 || SpawnSettings.WowRooms.Count == 0)
        {
            return;
        }

        LocationDescription room = SpawnSettings.WowRooms[Metadata.RoomLocationIndex];

        if (room.Tag != Metadata.SizeTag)
        {
            Debug.LogError("Invalid size tag for setting room in cave: " + Metadata.Name + ", room: " + room.Name);
            return;
        }

        IsContainsWowContent = true;
        // Aligns the room's first entrance with the exit cell, which also becomes
        // WowLocationStartPosition.
        Vector3Int startPos = GetCellPosition(ExitPosition) - room.Enters[0];
        int awaitedBlocks = 0;
        WowLocationStartPosition = GetCellPosition(ExitPosition);
        for (int x = 0; x < room.Size.x; x++)
        {
            for (int y = 0; y < room.Size.y; y++)
            {
                token.ThrowIfCancellationRequested();

                Vector3Int blockPos = startPos + new Vector3Int(x, y);

                // Any existing block inside the room footprint is destroyed first, so the AddBlock
                // calls below never hit an occupied cell.
                if (Blocks.ContainsKey(blockPos))
                {
                    OnBlockDeath(Blocks[blockPos]);
                }

                if (room.RoomData[x, y] == 1)
                {
                    AddBlock(UnbreakableBlocksMeta, blockPos, Description.UnbreakableBlock, -1);

                    awaitedBlocks++;
                }

                if (room.RoomData[x, y] == 9)
                {
                    if (Blocks.ContainsKey(blockPos))
                    {
                        OnBlockDeath(Blocks[blockPos]);
                    }

                    Decoration.SetTile(blockPos, null);
                    Background.SetTile(blockPos, SpawnSettings.Biome.BackgroundTile);
                    PlacedBlocksMeta.Add(blockPos);
                }

                if (room.RoomData[x, y] == 7)
                {
                    if (!Metadata.IsPickupingWowLocationResource)
                    {
                        ResourceEntity resource = null;
                        if (room.Relics.Count > 0)
                        {
                            // A room with relics gets a key or relic; otherwise, if allowed, it
                            // gets a scheme. Views with HooverItem or KeyView report the pickup
                            // back to HooverOnOnPicked.
                            resource = CreateRelic(room.Relics, blockPos);
                        }
                        else if (room.CanSpawnScheme)
                        {
                            resource = TrySpawnScheme(blockPos);
                        }

                        if (resource != null)
                        {
                            WowLocationResource = resource;
                            if (resource.View.TryGetComponent(out HooverItem hoover))
                            {
                                hoover.OnPicked += HooverOnOnPicked;
                            }
                            else if (resource.View.TryGetComponent(out KeyView key))
                            {
                                key.OnPickup += HooverOnOnPicked;
                            }
                        }
                    }

                    PlacedBlocksMeta.Add(blockPos);
                    Background.SetTile(blockPos, SpawnSettings.Biome.BackgroundTile);
                }

                if (awaitedBlocks == AwaitedBlocksCount)
                {
                    await Task.Delay(AwaitingSpan);
                    awaitedBlocks = 0;
                }
            }
        }

        if (Blocks.ContainsKey(GetCellPosition(ExitPosition)))
        {
            OnBlockDeath(Blocks[GetCellPosition(ExitPosition)]);
        }

        // The exit block added here sits on WowLocationStartPosition, so destroying it is what
        // reveals the room.
        AddBlock(PlacedBlocksMeta, GetCellPosition(ExitPosition), Description.FirstBlock, Description.HPBlock1);
        WowLocation = Factory.Instantiate(
            room.BackgroundPrefab,
            World.GetCellCenterWorld(startPos + (Vector3Int)(room.Size / 2)),
            Quaternion.identity);
        await Task.Delay(AwaitedAroundBlocksCount, token);
        // For an already opened room, destroying the exit block goes through OnBlockDeath, which
        // shows the room and lifts its fog.
        if (Metadata.IsWowLocationOpened)
        {
            OnBlockDeath(Blocks[GetCellPosition(ExitPosition)]);
        }
    }

    /// <summary>
    /// Prefers a shop key taken from the relic list when that key can still be generated; otherwise
    /// it falls back to a blueprint relic that carries the variants. Either way the result is
    /// spawned at the cell and added to the level list.
    /// </summary>
    private ResourceEntity CreateRelic(List<DraggingRelicDescription> relics, Vector3Int position)
    {
        ResourceEntity resource = null;
        if (ShortAccess.ShopRelics.TryGetKeyOrDefault(relics, out DraggingRelicDescription key))
        {
            KeyEntity keyEntity = new KeyEntity(key, Factory);
            if (keyEntity.CanGenerate())
            {
                resource = keyEntity;
            }
        }

        if (resource == null)
        {
            var relic = new RelicEntity(ShortAccess.Relics.BluePrint, Factory);
            relic.SetVariants(relics);
            relic.SubscribeToSpiderDocking(this);
            resource = relic;
        }

        resource.Generate(position);
        LevelResourcesList.Add(resource);
        return resource;
    }

    /// <summary>
    /// Always spawns a scheme resource at the cell and registers it with the level list.
    /// </summary>
    private ResourceEntity TrySpawnScheme(Vector3Int position)
    {
        var resource = new ResourceEntity(ShortAccess.Relics.Scheme, Factory);
        resource.Generate(position);
        LevelResourcesList.Add(resource);
        return resource;
    }

    /// <summary>
    /// First lays background under every block cell, then scatters BacgroundElementsCountInRoom ×
    /// room-count random sprites. Each sprite is resampled until its cell is in PlacedBlocksMeta,
    /// and the code yields after every sprite.
    /// </summary>
    protected async Task SetBackground(CancellationToken token)
    {
        foreach (Vector3Int block in Blocks.Keys)
        {
            Background.SetTile(block,
                Description.BackgroundTile);
        }

        if (Description.BackgroundObjectsTilesetSheets == null || Description.BackgroundObjectsTilesetSheets.Length <= 0)
        {
            return;
        }

        // A 3-cell inset on x and y only. With the start at (0,0) and the end at (40,20), the
        // integer Random.Range picks x in 3..36 and y in 3..16, because the maximum is exclusive.
        Vector3Int fogMargin = Vector3Int.one * 3;
        fogMargin.z = 0;

        Vector3Int origin = GetCellPosition(StartPosition) + fogMargin;
        Vector3Int size = GetCellPosition(EndPosition) - fogMargin;

        int awaitedBackgroundAct = 0;
        for (int i = 0; i < Description.BacgroundElementsCountInRoom * Metadata.Rooms.Length; i++)
        {
            token.ThrowIfCancellationRequested();
            Sprite s = Description.BackgroundObjectsTilesetSheets[Random.Range(0, Description.BackgroundObjectsTilesetSheets.Length)];
            SpriteRenderer backgroundTileEntity = new GameObject(s.name + " tile").AddComponent<SpriteRenderer>();
            backgroundTileEntity.transform.parent = Background.transform;
            backgroundTileEntity.sprite = s;
            backgroundTileEntity.sortingOrder = -4;
            backgroundTileEntity.transform.localPosition = new Vector3(Random.Range(origin.x, size.x), Random.Range(origin.y, size.y));
            backgroundTileEntity.sortingLayerName = "Wow";
            while (!PlacedBlocksMeta.Contains(GetCellPosition(backgroundTileEntity.transform.position)))
            {
                backgroundTileEntity.transform.localPosition = new Vector3(Random.Range(origin.x, size.x), Random.Range(origin.y, size.y));
            }

            GeneratedBackground.Add(backgroundTileEntity);
            awaitedBackgroundAct++;
            if (awaitedBackgroundAct == AwaitedBackgroundCount)
            {
                await Task.Delay(AwaitingSpan);
                awaitedBackgroundAct = 0;
            }
        }
    }

    /// <summary>
    /// For each unbreakable block, its 3x3 neighbourhood is scanned. A cell right of the enter
    /// column that is unknown to every list and empty on all three tilemaps gets a transparent
    /// Decoration tile and is recorded for Dispose.
    /// </summary>
    protected async Task SetAround(CancellationToken token)
    {
        int awaitedBlocks = 0;
        for (int i = 0; i < UnbreakableBlocksMeta.Count; i++)
        {
            Vector3Int position = UnbreakableBlocksMeta[i];
            for (int x = -1; x <= 1; x++)
            {
                token.ThrowIfCancellationRequested();

                for (int y = -1; y <= 1; y++)
                {
                    Vector3Int pos = position + new Vector3Int(x, y, 0);
                    if (pos.x < GetCellPosition(EnterPosition).x + 1) continue;
                    // sqrMagnitude below 1 means the block sits exactly on the enter cell, whose
                    // neighbours are skipped.
                    if ((position - GetCellPosition(EnterPosition)).sqrMagnitude < 1) continue;

                    if (!AllTileEntities.ContainsKey(pos) &&
                        !PlacedBlocksMeta.Contains(pos) &&
                        !UnbreakableBlocksMeta.Contains(pos) &&
                        !World.HasTile(pos) &&
                        !Decoration.HasTile(pos) &&
                        !Background.HasTile(pos))
                    {
                        Render.AddTempTilemapGizmos("around", pos, Vector3.one, Color.grey);
                        Decoration.SetTile(pos, TransparentTile);
                        AroundTiles.Add(pos);
                        awaitedBlocks++;
                    }
                }
            }


            if (awaitedBlocks == AwaitedAroundBlocksCount)
            {
                await Task.Delay(AwaitingSpan);
                awaitedBlocks = 0;
            }
        }
    }

    /// <summary>
    /// Used for blocks destroyed in play and for removal during generation. The handler is detached
    /// first, and anything that is not a BlockEntity is ignored after that.
    /// </summary>
    protected virtual void OnBlockDeath(IDamagable Obj)
    {
        Obj.OnDeath -= OnBlockDeath;
        if (Obj is not BlockEntity block)
        {
            return;
        }

        // Destroying the block on the wow start cell reveals the wow content and stores it as
        // opened for later runs.
        if (WowLocation != null && block.BlockPosition == WowLocationStartPosition)
        {
            WowLocation.Show();
            RemoveFogWowLocation();
            Metadata.IsWowLocationOpened = true;
        }

        // Listeners hear only about blocks destroyed after Init completed, not about removals made
        // during generation.
        if (isInit)
        {
            OnDestroyBlock(block);
        }

        if (block.Resource is DraggingRelicDescription)
        {
            IsContainsRelic = false;
        }
        Vector3Int origin = World.WorldToCell(StartPosition);
        Fog.NotifyVisible(World.GetCellCenterWorld(block.BlockPosition));
        Blocks.Remove(block.BlockPosition);
        AllTileEntities.Remove(block.BlockPosition);
        // The cell is written back into the metadata grid as 9 so that the next generation treats
        // it as open. Example: block (23,7) with origin (20,5) sets Blocks[3,2]. Cells outside the
        // grid, such as bridge or wow cells, are only logged.
        if (block.BlockPosition.x - origin.x >= 0 &
            block.BlockPosition.x - origin.x < Metadata.Blocks.GetLength(0) &
            block.BlockPosition.y - origin.y >= 0 &
            block.BlockPosition.y - origin.y < Metadata.Blocks.GetLength(1))
        {
            Metadata.Blocks[block.BlockPosition.x - origin.x, block.BlockPosition.y - origin.y] = 9;
        }
        else
        {
            Log.iDebug((block.BlockPosition - origin) + " from " + new Vector2Int(Metadata.Blocks.GetLength(0), Metadata.Blocks.GetLength(1)));
        }

        World.SetTile(block.BlockPosition, null);
        Decoration.SetTile(block.BlockPosition, null);
        // Subtracts the block's resource count from the per-tag total when that tag is tracked.
        if (block.Resource && Resources.ContainsKey(block.Resource.ResourceTag))
        {
            Resources[block.Resource.ResourceTag] -= block.ResourcesCount;
        }

        block.Dispose();
    }

    /// <summary>
    /// Runs without being awaited. It lifts the fog over each non-empty room cell that is known as
    /// placed or unbreakable, pausing 0.1 s every third cell, and uses the same origin formula as
    /// generation.
    /// </summary>
    private async void RemoveFogWowLocation()
    {
        if (!WowLocation)
        {
            return;
        }

        LocationDescription location = Metadata.RoomLocationIndex >= 0 ? SpawnSettings.WowRooms[Metadata.RoomLocationIndex] : SpawnSettings.WowLocation;
        TimeSpan awaiting = TimeSpan.FromSeconds(0.1f);
        int blocksCount = 0;
        for (int x = 0; x < location.Size.x; x++)
        {
            for (int y = 0; y < location.Size.y; y++)
            {
                Vector3Int blockPos = WowLocationStartPosition - location.Enters[0] + new Vector3Int(x, y);

                if (location.RoomData[x, y] != 0)
                {
                    if (PlacedBlocksMeta.Contains(blockPos)
                        || UnbreakableBlocksMeta.Contains(blockPos))
                    {
                        Fog.NotifyVisible(World.GetCellCenterWorld(blockPos));
                        if (++blocksCount == 3)
                        {
                            blocksCount = 0;
                            await Task.Delay(awaiting);
                        }
                    }
                }
            }
        }
    }

    public async Task Generate()
    {
        await Task.Yield();
    }

    public void Deinit()
    {
        Dispose();
    }

    /// <summary>
    /// Requires SetHero first, because Player is dereferenced. Inside a wow-location branch, the
    /// player's surroundings are revealed only while they are at most 5 units right of the wow
    /// start cell centre.
    /// </summary>
    public void Tick()
    {
        if (!IsWowLocation || Player.Position.x <= World.GetCellCenterWorld(WowLocationStartPosition).x + 5f)
        {
            Fog?.NotifyVisible(Player.Position);
        }

        // In the editor or with cheats enabled, F12 makes every block show its resource.
        if (Application.isEditor || ShortAccess.Build.CheatsEnable)
        {
            if (Input.GetKeyDown(KeyCode.F12))
            {
                foreach (Vector3Int b in Blocks.Keys)
                {
                    Blocks[b].ShowBlockResource();
                }
            }
        }
    }

    public void SetHero(IUnitEntity character)
    {
        Player = character;
    }

    /// <summary>
    /// Returns an ungenerated key to the shop, cancels the owned token source, and clears every
    /// block, filler tile, wow prefab and background sprite. The tilemaps are checked first because
    /// Unity objects may already be destroyed.
    /// </summary>
    public void Dispose()
    {
        isInit = false;
        if (WowLocationResource != null && ShortAccess.ShopRelics.IsKey(WowLocationResource.Relic))
        {
            ShortAccess.ShopRelics.RemoveGettingKey(WowLocationResource.Relic);
        }
        CancellationTokenSource?.Cancel();
        // Detaching before Dispose keeps block disposal from running OnBlockDeath.
        foreach (BlockEntity block in Blocks.Values)
        {
            block.OnDeath -= OnBlockDeath;
            if (World)
            {
                World.SetTile(block.BlockPosition, null);
            }

            if (Decoration)
            {
                Decoration.SetTile(block.BlockPosition, null);
            }

            if (Background)
            {
                Background.SetTile(block.BlockPosition, null);
            }

            block.Dispose();
        }

        Blocks.Clear();

        if (Decoration)
        {
            for (int i = 0; i < AroundTiles.Count; i++)
            {
                Decoration.SetTile(AroundTiles[i], null);
            }
        }

        AroundTiles.Clear();

        if (WowLocation)
        {
            UnityEngine.Object.Destroy(WowLocation.gameObject);
        }

        for (int i = 0; i < GeneratedBackground.Count; i++)
        {
            if (GeneratedBackground[i])
            {
                UnityEngine.Object.Destroy(GeneratedBackground[i].gameObject);
            }
        }

        GeneratedBackground.Clear();
    }

    /// <summary>
    /// With isBreakableOnly set, an unbreakable block counts as a miss even though the cell holds a
    /// block.
    /// </summary>
    public bool TryGetBlock(Vector3Int cell, out BlockEntity block, bool isBreakableOnly = false)
    {
        return Blocks.TryGetValue(cell, out block) && (!isBreakableOnly || block.IsBreakable);
    }

    /// <summary>
    /// Every cell conversion goes through the World tilemap, so all tilemaps are assumed to share
    /// its grid.
    /// </summary>
    public Vector3Int GetCellPosition(Vector3 point)
    {
        return World.WorldToCell(point);
    }
}
