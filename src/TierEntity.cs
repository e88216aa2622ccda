/*
 * Builds and runs one vertical tier of the level: Init places the tier-change trigger lines and
 * creates a dungeon branch per biome plus optional story rooms, keeping Branches ordered by
 * height. Update then redraws the wall column near the character, picks the current branch by
 * nearest entrance and ticks it with its neighbours in that order. Crossing a tier line raises
 * OnChangeTierIndex, and block-destroy events from branches are forwarded while the tier is not
 * disposed. Update reads Character, so SetHero must run before it; Dispose unhooks the branches
 * and erases wall tiles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gameplay.View.Cameras;
using Physics;
using Physics.Triggers;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TierEntity : ICollisionTriggerExit
{
    /// <summary>
    /// Initialised with empty handlers so they can be invoked without a null check.
    /// </summary>
    public event Action OnTierParallaxInited = () => { };
    public event Action<int, int, Vector3> OnChangeTierIndex = (int a, int b, Vector3 c) => { };
    public event Action OnChangeDungeon = () => { };
    public event Action OnChangeCave = () => { };
    public event Action<BlockEntity> OnDestroyBlock = (BlockEntity a) => { };

    public IList<DungeonBranchEntity> Branches;

    /// <summary>
    /// Row of the up line's bottom edge and of the down line's top edge, read in Init and -1 until
    /// then; Dispose clears wall tiles between them.
    /// </summary>
    private int MaxSpawnHeight = -1;
    private int MinSpawnHeight = -1;

    private TierDescription Description;

    private GizmosRender Render;

    private InjectedCreatingPrefabsFactory Factory;

    private Tilemap WorldCollision;
    private Tilemap Background;
    private Tilemap Decoration;
    private TileBase TransparentTile;

    private IUnitEntity Character;

    private TierParallax TierParallax;
    private Trigger TierUpLine;
    private Trigger TierDownLine;

    private TierMetadata Tier;

    private IList<ResourceEntity> LevelResourcesList;

    /// <summary>
    /// Scratch list reused by UpdateWall for each wall row.
    /// </summary>
    private List<Vector3Int> PlacedBlocks = new List<Vector3Int>();

    private int TierIndex;
    private int WallXPosition;
    private int DistanceForWall;

    private bool IsChecking;
    private bool IsGeneration;
    private bool IsDisposed;

    private bool ToDown;
    private bool IsContainsUp;
    private bool isContainsDown;

    public Vector2Int Borders => Tier.Borders;

    public bool IsInited { get; private set; }
    public DungeonBranchEntity CurrentBranch { get; private set; }

    public TierDescription TierDescription => Description;

    public TierEntity(TierDescription description, TierMetadata metadata, TileBase transparentTile, GizmosRender render, InjectedCreatingPrefabsFactory factory, int distanceForWall)
    {
        Description = description;
        TransparentTile = transparentTile;
        Render = render;
        Factory = factory;
        DistanceForWall = distanceForWall;
        Tier = metadata;
        // Only an initial capacity; the branches themselves are added by Init.
        Branches = new List<DungeonBranchEntity>(Tier.Biomes.Length + Tier.Rooms.Length - 1);
    }

    public async Task Init(IList<ResourceEntity> levelResourcesList, int tierIndex, bool toDown, bool containsUpTier, bool containsDownTier, Tilemap worldCollision, Tilemap backGround, Tilemap decoration, Trigger tierUpChangeLine, Trigger tierDownChangeLine, Vector3Int tierStartPos, int upTierPos, int downTierPos, Vector3 position, CancellationToken token)
    {
        ToDown = toDown;
        IsContainsUp = containsUpTier;
        isContainsDown = containsDownTier;
        IsDisposed = false;
        LevelResourcesList = levelResourcesList;
        IsInited = true;
        WorldCollision = worldCollision;
        Background = backGround;
        Decoration = decoration;
        WallXPosition = tierStartPos.x;
        // The parallax is spawned 7 units left of the given position, and OnTierParallaxInited
        // fires before any branch is built.
        TierParallax = Factory.Instantiate<TierParallax>(Description.TierParallax, position + Vector3.left * 7, Quaternion.identity, null);
        OnTierParallaxInited();
        TierIndex = tierIndex;
        TierUpLine = tierUpChangeLine;
        TierDownLine = tierDownChangeLine;
        tierUpChangeLine.SetHandlerExit(this);
        tierDownChangeLine.SetHandlerExit(this);

        // Each line's sprite is its first child; the up line's bottom edge gives the highest spawn
        // row and the down line's top edge the lowest.
        var bounds = tierUpChangeLine.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds;
        MaxSpawnHeight = WorldCollision.WorldToCell(bounds.min).y;
        bounds = tierDownChangeLine.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds;
        MinSpawnHeight = WorldCollision.WorldToCell(bounds.max).y;

        IsChecking = true;

        var spawnPos = tierStartPos;
        spawnPos.y = toDown ? MaxSpawnHeight : MinSpawnHeight;

        if (toDown)
        {
            if (containsDownTier)
            {
                // The down line sits halfway between this tier's lower border and the next tier's
                // position, e.g. border 0 and downTierPos -40 give row -20.
                var pos = new Vector3Int(tierStartPos.x, (Tier.Borders.x + downTierPos) / 2);
                TierDownLine.transform.position = WorldCollision.GetCellCenterWorld(pos);
                TierDownLine.GetComponent<ParallaxBehaviour>().ResetPosition();
            }
        }
        if (!toDown)
        {
            if (containsUpTier)
            {
                var pos = new Vector3Int(tierStartPos.x, (Tier.Borders.y + upTierPos) / 2);
                TierUpLine.transform.position = WorldCollision.GetCellCenterWorld(pos);
                TierUpLine.GetComponent<ParallaxBehaviour>().ResetPosition();
            }
        }

        // Debug labels 100 cells left of the start column mark the lower and upper border rows.
        Render.AddText("tierData", WorldCollision.GetCellCenterWorld(new Vector3Int(spawnPos.x - 100, Tier.Borders.x)), Tier.Name + " down");
        Render.AddText("tierData", WorldCollision.GetCellCenterWorld(new Vector3Int(spawnPos.x - 100, Tier.Borders.y)), Tier.Name + " up");

        // Biomes are built in array order when the tier's own direction matches the travel
        // direction, otherwise in reverse. Either way the middle biome (index 2 for 4 or 5 biomes)
        // is flagged to become CurrentBranch, and story room i, when its RoomData is set, is built
        // right after biome i.
        if (Tier.ToDown == toDown)
        {
            for (int i = 0; i < Tier.Biomes.Length; i++)
            {
                spawnPos.y = Tier.Biomes[i].StartHeight;

                await CreateBranch(WorldCollision.GetCellCenterWorld(spawnPos), token, i == Tier.Biomes.Length / 2, i);

                if (i < Tier.Rooms.Length && Tier.Rooms[i].RoomData != null)
                {
                    spawnPos.y = Tier.Rooms[i].StartHeight;
                    await CreateStoryRoom(WorldCollision.GetCellCenterWorld(spawnPos), token, false, i);
                }
            }
        }
        else
        {
            for (int i = Tier.Biomes.Length - 1; i >= 0; i--)
            {
                spawnPos.y = Tier.Biomes[i].StartHeight;

                await CreateBranch(WorldCollision.GetCellCenterWorld(spawnPos), token, i == Tier.Biomes.Length / 2, i);

                if (i < Tier.Rooms.Length && Tier.Rooms[i].RoomData != null)
                {
                    spawnPos.y = Tier.Rooms[i].StartHeight;
                    await CreateStoryRoom(WorldCollision.GetCellCenterWorld(spawnPos), token, false, i);
                }
            }
        }

        IsChecking = false;

        // Lines are enabled only when a neighbouring tier exists, and only after all branches are
        // built.
        TierUpLine.gameObject.SetActive(containsUpTier);
        TierDownLine.gameObject.SetActive(containsDownTier);
    }

    public WeatherType UpdateTierParallax()
    {
        return TierParallax.Change();
    }

    public WeatherType UpdateTierParallax(WeatherType weather)
    {
        return TierParallax.TryChange(weather);
    }

    public void Dispose()
    {
        IsDisposed = true;
        Render.Clear();
        IsInited = false;

        for (int i = 0; i < Branches.Count; i++)
        {
            Branches[i].OnEnterToDungeon -= OnEnterDungeon;
            Branches[i].OnDestroyBlock -= OnDestroyBlockInternal;
            Branches[i].Deinit();
        }

        // Wall tiles are erased over the rows between the two line edges in columns WallXPosition
        // to WallXPosition + 4; the inner loop stops once either tilemap has been destroyed.
        int minWorldX = MinSpawnHeight;
        int maxWorldX = MaxSpawnHeight;

        for (int x = minWorldX; x <= maxWorldX; x++)
        {
            var wallPos = new Vector3Int(WallXPosition, x);

            for (int i = 0; i <= 4; i++)
            {
                if (!WorldCollision || !Decoration)
                {
                    break;
                }

                wallPos.x = WallXPosition + i;

                WorldCollision.SetTile(wallPos, null);
                Decoration.SetTile(wallPos, null);
            }
        }


        Branches?.Clear();

        if (TierUpLine)
        {
            TierUpLine.RemoveHandlerExit(this);
        }

        if (TierDownLine)
        {
            TierDownLine.RemoveHandlerExit(this);
        }

        if (TierParallax)
        {
            GameObject.Destroy(TierParallax.gameObject);
        }

        CurrentBranch = null;
    }

    /// <summary>
    /// Forwarded only while the tier is not disposed.
    /// </summary>
    private void OnDestroyBlockInternal(BlockEntity block)
    {
        if (IsDisposed == false)
        {
            OnDestroyBlock?.Invoke(block);
        }
    }

    private async Task CreateBranch(Vector3 position, CancellationToken token, bool isInit = false, int index = -1)
    {
        var branch = new DungeonBranchEntity(LevelResourcesList, position, Render, Factory, TransparentTile, WorldCollision, Background, Decoration);
        branch.OnDestroyBlock += OnDestroyBlockInternal;

        if (Character != null)
        {
            branch.SetHero(Character);
        }

        branch.OnEnterToDungeon += OnEnterDungeon;

        // The insertion index counts branches ending below the new branch's start, keeping
        // Branches ordered from lowest to highest: branches ending at y 10 and 50 with a new start
        // at 30 give index 1.
        int topLayer = 0;
        foreach(var b in Branches)
        {
            if (b.EndPosition.y < branch.StartPosition.y)
            {
                topLayer++;
            }
        }
        Branches.Insert(topLayer, branch);

        if (isInit && CurrentBranch == null)
        {
            CurrentBranch = branch;
        }

        // Without an explicit index the list position doubles as the biome index.
        if (index < 0)
        {
            index = topLayer;
        }

        // A failure in InitMeta or Init only logs the index, so Init carries on with the next
        // biome and the branch stays in the list.
        try
        {
            branch.InitMeta(Tier.Biomes[index], GetBiome(Tier.Biomes[index].Name));
            await branch.Init(token);
        }
        catch
        {
            Debug.Log(index);
        }
    }

    private async Task CreateStoryRoom(Vector3 position, CancellationToken token, bool isInit = false, int index = -1)
    {
        var branch = new StoryDungeonBranchEntity(LevelResourcesList, position, Render, Factory, TransparentTile, WorldCollision, Background, Decoration);
        branch.OnDestroyBlock += OnDestroyBlockInternal;

        if (Character != null)
        {
            branch.SetHero(Character);
        }

        branch.OnEnterToDungeon += OnEnterDungeon;

        int topLayer = 0;

        foreach (var b in Branches)
        {
            if (b.EndPosition.y < branch.StartPosition.y)
            {
                topLayer++;
            }
        }
        Branches.Insert(topLayer, branch);

        if (isInit && CurrentBranch == null)
        {
            CurrentBranch = branch;
        }

        if (index < 0)
        {
            index = topLayer;
        }

        // Only InitStoryMeta is guarded; an exception from branch.Init propagates to Init.
        try
        {
            branch.InitStoryMeta(GetRoom(Tier.Rooms[index].NoteKey), Tier.Rooms[index]);
        }
        catch
        {
            Debug.Log(index);
        }
        await branch.Init(token);
    }

    /// <summary>
    /// Linear search by biome asset name; returns null when none matches, and that null is passed
    /// to InitMeta.
    /// </summary>
    private BiomeSpawnSettings GetBiome(string name)
    {
        for (var i = 0; i < Description.Biomes.Count; i++)
        {
            if (Description.Biomes[i].Biome.name == name)
            {
                return Description.Biomes[i];
            }
        }

        return null;

    }

    /// <summary>
    /// First location across all room types whose NoteKey matches, or null.
    /// </summary>
    private StoryLocationDescription GetRoom(string noteKey)
    {
        for (int r = 0; r < Description.StoryRooms.RoomType.Length; r++)
        {
            for (int i = 0; i < Description.StoryRooms.RoomType[r].Locations.Count; i++)
            {
                if (Description.StoryRooms.RoomType[r].Locations[i].NoteKey == noteKey)
                {
                    return Description.StoryRooms.RoomType[r].Locations[i];
                }
            }
        }

        return null;
    }

    private void OnEnterDungeon(DungeonBranchEntity dungeon)
    {
        // OnChangeDungeon fires only when the current branch actually changes.
        if (CurrentBranch == dungeon)
        {
            return;
        }

        CurrentBranch = dungeon;

        OnChangeDungeon();
    }

    private void UpdateWall()
    {
        PlacedBlocks.Clear();
        var characterPos = WorldCollision.WorldToCell(Character.Position);

        var wallPos = characterPos;
        wallPos.x = WallXPosition;

        var containsInBranch = false;

        // Rows run from DistanceForWall below the character to one less than that above. Without
        // an up tier the scan ends past the upper border; without a down tier rows under the lower
        // border are skipped.
        for (wallPos.y = characterPos.y - DistanceForWall; wallPos.y < characterPos.y + DistanceForWall; wallPos.y++)
        {
            if (IsContainsUp == false)
            {
                if (wallPos.y > Borders.y)
                {
                    break;
                }
            }
            if (isContainsDown == false)
            {
                if (wallPos.y < Borders.x)
                {
                    continue;
                }
            }

            // Rows that already carry a decoration tile are left as they are.
            if (!Decoration.HasTile(wallPos))
            {
                containsInBranch = false;
                foreach (var branch in Branches)
                {
                    if (branch == null)
                    {
                        continue;
                    }

                    // No wall is drawn near any branch entrance (squared distance under 4, so
                    // offset (1, 1) counts but (2, 0) does not) or over a branch's unbreakable or
                    // placed blocks.
                    if ((branch.GetCellPosition(branch.EnterPosition) - wallPos).sqrMagnitude < 4 || branch.UnbreakableBlocksMeta.Contains(wallPos))
                    {
                        containsInBranch = true;
                        break;
                    }

                    if (branch.PlacedBlocksMeta.Contains(wallPos))
                    {
                        containsInBranch = true;
                        break;
                    }

                    // Placed blocks of the branches checked so far are gathered so the fill to the
                    // right does not cover them.
                    PlacedBlocks.AddRange(branch.PlacedBlocksMeta);
                }

                if (!containsInBranch)
                {
                    // The wall is decorative on Decoration and transparent on the collision map,
                    // and free cells up to 15 columns to its right get a transparent decoration
                    // tile.
                    Decoration.SetTile(wallPos, Description.WallTile);
                    WorldCollision.SetTile(wallPos, TransparentTile);

                    var biomePos = wallPos;
                    for (int x = 1; x <= 15; x++)
                    {
                        biomePos.x = wallPos.x + x;

                        if (Decoration.HasTile(biomePos) == false && PlacedBlocks.Contains(biomePos) == false)
                        {
                            Decoration.SetTile(biomePos, TransparentTile);
                        }
                    }
                }

                PlacedBlocks.Clear();
            }
        }
    }

    private void CheckEnters()
    {
        var characterPos = WorldCollision.WorldToCell(Character.Position);
        if(CurrentBranch != null)
        {
            if (CurrentBranch != null)
            {
                for (int i = 0; i < Branches.Count; i++)
                {
                    if (Branches[i] == null)
                    {
                        continue;
                    }

                    var position = Branches[i].GetCellPosition(Branches[i].EnterPosition);

                    // A branch replaces the current one when its entrance is nearer the character
                    // and the character is at or left of the wall column; since each comparison
                    // uses the updated CurrentBranch, the loop ends on the nearest entrance.
                    // Nothing happens while CurrentBranch is null, and OnChangeDungeon is not
                    // raised here.
                    if ((characterPos - position).sqrMagnitude < (characterPos - CurrentBranch.GetCellPosition(CurrentBranch.EnterPosition)).sqrMagnitude 
                        && characterPos.x <= WallXPosition)
                    {
                        CurrentBranch = Branches[i];
                    }
                }
            }
        }


    }

    public void Update()
    {
        UpdateWall();

        CheckEnters();

        // Only the current branch and its lower and upper neighbours in the list are ticked. If
        // CurrentBranch is null or absent, IndexOf gives -1 and i runs -2 to 0, ticking only the
        // first branch.
        var index = Branches.IndexOf(CurrentBranch);

        for (int i = index - 1; i <= index + 1; i++)
        {
            if (i >= 0 && i < Branches.Count)
            {
                Branches[i]?.Tick();
            }
        }
    }

    public void SetHero(IUnitEntity character)
    {
        // Stored for branches created later, and passed to the existing ones now.
        Character = character;

        foreach (var branch in Branches)
        {
            branch.SetHero(character);
        }
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (trigger == TierUpLine)
        {
            // The change fires only if the character left the line above its centre; the reported
            // position is the top edge of the line sprite.
            if (Character.Position.y > trigger.transform.position.y)
            {
                var pos = TierUpLine.transform.position;
                pos.y += TierUpLine.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.size.y / 2;
                OnChangeTierIndex(TierIndex, TierIndex + 1, pos);
            }
        }
        else if (trigger == TierDownLine)
        {
            // Mirrors the up case: leaving below the centre moves to TierIndex - 1 at the line's
            // bottom edge.
            if (Character.Position.y < trigger.transform.position.y)
            {
                var pos = TierDownLine.transform.position;
                pos.y -= TierDownLine.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.size.y / 2;
                OnChangeTierIndex(TierIndex, TierIndex - 1, pos);
            }
        }
    }

    public Vector3 GetTierLinePosition(Trigger tierLine, bool isDown)
    {
        var bounds = tierLine.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds;

        var pos = tierLine.transform.position;
        // Overwrites MinSpawnHeight with the top row of the passed line's sprite, whichever line
        // that is.
        MinSpawnHeight = WorldCollision.WorldToCell(bounds.max).y;

        // The line's own position is discarded: the result is the wall column on the lower border
        // moved down by half the sprite height, or on the upper border moved up by half.
        if (isDown)
        {
            pos = WorldCollision.GetCellCenterWorld(new Vector3Int(WallXPosition, Tier.Borders.x));
            pos.y -= bounds.size.y / 2;

            return pos;
        }

        pos = WorldCollision.GetCellCenterWorld(new Vector3Int(WallXPosition, Tier.Borders.y));
        pos.y += bounds.size.y / 2;

        return pos;
    }
}
