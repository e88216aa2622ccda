/*
 * Builds a small story dungeon branch from a fixed room layout. InitStoryMeta must supply the
 * metadata and location description before Init runs. Init converts the layout's cell offsets to
 * world positions and places or reveals the entry. It then generates blocks column by column,
 * replaces the exit with an unbreakable block, and spawns the background prefab, wiring its dialog
 * and note triggers. The location is shown at once if the cell left of it is free. Otherwise it is
 * shown when OnBlockDeath removes the block there, and the dead block's cell is written back into
 * the shared layout as code 9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Tilemaps;

public class StoryDungeonBranchEntity : DungeonBranchEntity
{
    private StoryRoomMetadata Metadata;
    private StoryLocationDescription Description;

    private Vector3Int EnterToRoom;
    /// <summary>
    /// Set after the first GenerateBlocks pass completes, so resources are spawned by at most one
    /// pass.
    /// </summary>
    private bool IsResourcesGenerate;

    public override bool IsContainsWowContent => true;

    public override bool IsContainsRelic => false;

    /// <summary>
    /// Reports zero for every resource tag.
    /// </summary>
    public override int this[ResourceTag tag] => 0;

    public override DungeonSize Size => DungeonSize.Small;

    public StoryDungeonBranchEntity(IList<ResourceEntity> levelResourcesList, Vector3 startPosition, GizmosRender render, InjectedCreatingPrefabsFactory factory, TileBase transparentTile, Tilemap worldCollision, Tilemap background, Tilemap decoration) : base(levelResourcesList, startPosition, render, factory, transparentTile, worldCollision, background, decoration)
    {
    }

    /// <summary>
    /// Cancellation ends Init silently. Any other exception is logged and not rethrown, leaving the
    /// branch partly built.
    /// </summary>
    public override async Task Init(CancellationToken token)
    {

        try
        {
            var startPos = World.WorldToCell(StartPosition);
            Fog = new LevelAroundRenderingFog(AllTileEntities, startPos.x, Decoration);

            // Size, ExitPos and EnterPos are cell offsets from the start cell. Each one is turned
            // into the world center of its cell.
            EndPosition = World.GetCellCenterWorld(startPos + (Vector3Int)Metadata.RoomData.Size);
            ExitPosition = World.GetCellCenterWorld(startPos + Metadata.RoomData.ExitPos);
            EnterPosition = World.GetCellCenterWorld(startPos + Metadata.RoomData.EnterPos);


            // Code 9 at the entry cell means it is already open. In that case no entry block is
            // placed and the fog is revealed there instead.
            if (Metadata.RoomData.Blocks[Metadata.RoomData.EnterPos.x, Metadata.RoomData.EnterPos.y] != 9)
            {
                AddBlock(PlacedBlocksMeta, GetCellPosition(EnterPosition), Description.EnterToDungeon,
                    Description.BlockHealth);
            }
            else
            {
                Fog.NotifyVisible(EnterPosition);
            }

            Background.SetTile(GetCellPosition(EnterPosition), Description.BackGroundTile);

            // Blocks are generated from the unshifted start cell. The two-cell shift below affects
            // only where the background prefab is placed.
            await GenerateBlocks(startPos, token);

            // Example: start cell (10,0) becomes (12,0). With a half-size of (4,3), the prefab is
            // centred on cell (16,3).
            startPos.x += 2;
            await SetAround(token);

            // Any block already at the exit cell is removed through OnBlockDeath first, then an
            // unbreakable block with health -1 takes its place.
            if (Blocks.ContainsKey(GetCellPosition(ExitPosition)))
            {
                OnBlockDeath(Blocks[GetCellPosition(ExitPosition)]);
            }
            AddBlock(UnbreakableBlocksMeta, GetCellPosition(ExitPosition), Description.UnbreakableBlock, -1);

            WowLocation = Factory.Instantiate(Description.BackgroundPrefab, World.GetCellCenterWorld(startPos + (Vector3Int)(Description.Size / 2)));
            if (WowLocation.TryGetComponent<DialogTrigger>(out var trigger))
            {
                trigger.Init(Description.DialogsKeys);
            }
            if (WowLocation.TryGetComponent<LetterTrigger>(out var note))
            {
                note.NoteKey = Description.NoteKey;
            }

            // The entry cell lies one column left of the left edge of the first child sprite's
            // bounds, on the row of the layout's entry point.
            EnterToRoom = new Vector3Int(
                (int)GetCellPosition(WowLocation.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.min).x - 1,
                (startPos + Metadata.RoomData.EnterPos).y);
            // The z value is cleared before this cell is looked up in Blocks and compared with
            // block positions in OnBlockDeath.
            EnterToRoom.z = 0;

            // This delay observes the token, so cancellation here ends in the catch block.
            await Task.Delay(10, token);
            // When a block occupies the entry cell, the location stays hidden until OnBlockDeath
            // sees that block die.
            if (!Blocks.ContainsKey(EnterToRoom))
            {
                WowLocation.Show();
            }

            Render.AddTempTilemapGizmos("Enter", EnterToRoom, Vector3.one, Color.blue);

        }
        catch (Exception e)
        {
            if (e is not TaskCanceledException
                && e is not OperationCanceledException)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    public void InitStoryMeta(StoryLocationDescription location, StoryRoomMetadata metadata)
    {
        // Only the first value is kept. Later calls do not replace metadata or description that
        // are already set.
        if (Metadata == null)
        {
            this.Metadata = metadata;
        }

        if (Description is null)
        {
            this.Description = location;
        }
    }

    private async Task GenerateBlocks(Vector3Int startPos, CancellationToken token)
    {
        // Collects the layout codes as text, one line per x column.
        var data = string.Empty;
        var sizeX = Metadata.RoomData.Blocks.GetLength(0);
        var sizeY = Metadata.RoomData.Blocks.GetLength(1);

        var IsGeneratingResources = false;
        var resourcesPosition = Vector3Int.zero;
        // The loop bounds come from the layout's Size, so Size must not exceed the Blocks array
        // dimensions.
        for (int x = 0; x < Metadata.RoomData.Size.x; x++)
        {
            for (int y = 0; y < Metadata.RoomData.Size.y; y++)
            {
                token.ThrowIfCancellationRequested();

                data += Metadata.RoomData.Blocks[x, y].ToString();
                var vec = startPos + new Vector3Int(x, y);
                // Cells that already hold a block are skipped entirely, including the background
                // tile.
                if (!Blocks.ContainsKey(vec))
                {
                    // 0 leaves the cell empty. 1 places an unbreakable block, 4 a breakable one,
                    // and 9 and 7 clear the cell as open. Cell 7 also marks the resource spot. Any
                    // other code only receives the background tile.
                    switch (Metadata.RoomData.Blocks[x, y])
                    {
                        case 0:
                            Render.AddTempTilemapGizmos("emptyBlock", vec, Vector3.one, Color.white);
                            // continue skips the background tile, so empty cells get no
                            // background.
                            continue;
                        case 1:

                            AddBlock(UnbreakableBlocksMeta, vec, Description.UnbreakableBlock, -1);
                            break;
                        case 4:

                            AddBlock(PlacedBlocksMeta, vec, Description.DungeonBlock, Description.BlockHealth);
                            break;
                        case 9:
                            PlacedBlocksMeta.Add(vec);
                            Decoration.SetTile(vec, null);
                            World.SetTile(vec, null);
                            break;
                        case 7:
                            PlacedBlocksMeta.Add(vec);
                            Decoration.SetTile(vec, null);
                            World.SetTile(vec, null);
                            if (!IsResourcesGenerate)
                            {
                                IsGeneratingResources = true;
                                // If several cells hold 7, the last one scanned wins (x outer, y
                                // inner).
                                resourcesPosition = vec;
                            }

                            break;
                        case 2:
                            break;
                        case 3:
                            break;
                    }

                    Background.SetTile(vec, Description.BackGroundTile);
                }
            }

            data += "\n";
            // Yields once per column, and this delay does not observe the token.
            await Task.Delay(AwaitingSpan);
        }

        if (IsGeneratingResources)
        {
            // A non-empty relic list replaces the metadata resources with one relic picked at
            // random.
            if (Description.Relics.Count > 0)
            {                               
                var resourceEntity = new ResourceEntity(Description.Relics[UnityEngine.Random.Range(0, Description.Relics.Count)], Factory);
                resourceEntity.Generate(resourcesPosition);
                LevelResourcesList.Add(resourceEntity);
            }
            else
            {
                for (int i = 0; i < Metadata.Resource.Length; i++)
                {
                    // Each Resource[i] is spawned ResourcesCount[i] times at the same cell. For
                    // example, resources [A, B] with counts [2, 1] spawn A, A, B. ResourcesCount
                    // must be at least as long as Resource.
                    for (int j = 0; j < Metadata.ResourcesCount[i]; j++)
                    {
                        var resourceEntity = new ResourceEntity(Metadata.Resource[i], Factory);
                        resourceEntity.Generate(resourcesPosition);
                        LevelResourcesList.Add(resourceEntity);
                    }
                }
            }
        }

        IsResourcesGenerate = true;
    }

    protected override void OnBlockDeath(IDamagable Obj)
    {
        // Unsubscribing first means a block's death is handled only once.
        Obj.OnDeath -= OnBlockDeath;

        if (Obj is not BlockEntity block)
        {
            return;
        }

        if (WowLocation
            && block.BlockPosition == EnterToRoom)
        {
            WowLocation.Show();

            // Emptying both arrays makes later loops over Resource spawn nothing.
            Metadata.ResourcesCount = System.Array.Empty<int>();
            Metadata.Resource = System.Array.Empty<DraggingResourceDescription>();
        }

        var startPos = World.WorldToCell(StartPosition);
        Blocks.Remove(block.BlockPosition);
        AllTileEntities.Remove(block.BlockPosition);
        // The block's world cell is converted back to a layout index relative to the start cell
        // and marked open (9), which Init and GenerateBlocks treat as already cleared.
        Metadata.RoomData.Blocks[block.BlockPosition.x - startPos.x, block.BlockPosition.y - startPos.y] = 9;
        World.SetTile(block.BlockPosition, null);
        Decoration.SetTile(block.BlockPosition, null);
        block.Dispose();
    }
}
