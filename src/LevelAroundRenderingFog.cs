/*
 * Reveals dungeon blocks around the player by flood-filling outward from the player's cell on each
 * tilemap in turn. CheckCellNeighbors recurses through the eight neighbours of a cell, spreading
 * through empty cells and transparent blocks and calling ShowBlockResource on blocks it reaches.
 * It stops at opaque blocks, at cells more than 18 cells away and at cells left of the wall
 * column, while a visited list shared through one fill keeps cells from being handled twice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LevelAroundRenderingFog : ILevelFog
{
    private Tilemap[] Tilemap;
    private IDictionary<Vector3Int, IDungeonTileEntity> Blocks;
    private GizmosRender Render;
    private int WallXPosition;
    private List<Vector3Int> NeighborPositions;

    public LevelAroundRenderingFog(IDictionary<Vector3Int, IDungeonTileEntity> blocks, int wallXPosition, params Tilemap[] tilemap)
    {
        NeighborPositions = new List<Vector3Int>()
        {
            new Vector3Int(-1,  1, 0),
            new Vector3Int( 0,  1, 0),
            new Vector3Int( 1,  1, 0),

            new Vector3Int(-1,  0, 0),
            new Vector3Int(-1, -1, 0),
            new Vector3Int( 1,  0, 0),
            new Vector3Int( 1, -1, 0),

            new Vector3Int( 0, -1, 0),
        };

        WallXPosition = wallXPosition;
        Tilemap = tilemap;
        Blocks = blocks;
        Render = Object.FindObjectOfType<GizmosRender>();
    }

    public void NotifyVisible(Vector3 playerPosition)
    {
        var showingBlocks = new List<Vector3Int>();

        // The visited list is reset per tilemap, and the player's cell is recomputed in each
        // tilemap's own grid.
        for (int i = 0; i < Tilemap.Length; i++)
        {
            showingBlocks.Clear();
            CheckCellNeighbors(Tilemap[i], Tilemap[i].WorldToCell(playerPosition), Tilemap[i].WorldToCell(playerPosition), showingBlocks, true);
        }
    }

    private void CheckCellNeighbors(Tilemap tilemap, Vector3Int playerPosition, Vector3Int position, IList<Vector3Int> showingBlocks, bool isCheckVoid)
    {
        // Squared cell distance bounds the fill to a radius of 18: offset (12, 13) gives 144 + 169
        // = 313 and is kept, (13, 13) gives 338 and stops.
        if ((playerPosition - position).sqrMagnitude > 18 * 18)
        {
            return;
        }
        if (showingBlocks.Contains(position))
        {
            return;
        }
        showingBlocks.Add(position);

        if (Blocks.ContainsKey(position))
        {
            Blocks[position].ShowBlockResource();
            // An opaque block is revealed itself but the fill does not spread past it.
            if (!Blocks[position].IsTransparent)
            {
                return;
            }
        }

        for (int i = 0; i < NeighborPositions.Count; i++)
        {
            var offset = position + NeighborPositions[i];

            // Cells more than two columns left of the wall column are never visited.
            if (offset.x < WallXPosition - 2)
            {
                continue;
            }

            if (Blocks.ContainsKey(offset))
            {
                if (Blocks[offset].IsTransparent)
                {
                    CheckCellNeighbors(tilemap, playerPosition, offset, showingBlocks, true);
                }
            }
            else
            {
                // A cell with neither block nor tile lets visibility through, so the fill
                // continues from it and skips the reveal steps below.
                if (tilemap.HasTile(offset) == false)
                {
                    CheckCellNeighbors(tilemap, playerPosition, offset, showingBlocks, true);
                    continue;
                }
            }

            if (showingBlocks.Contains(offset))
            {
                continue;
            }

            if (tilemap.HasTile(offset))
            {
                // Visible sibling-rule tiles are only marked as visited, so they are neither
                // revealed here nor spread through.
                if (tilemap.GetTile(offset) is SiblingTileRule rule && rule.IsVisible)
                {
                    showingBlocks.Add(offset);
                    continue;
                }
            }

            if (Blocks.ContainsKey(offset) == false)
            {
                continue;
            }

            // With isCheckVoid set, a neighbouring VoidEntity is not revealed; any other
            // neighbouring block, opaque ones included, is revealed so the edge of the visible
            // area shows.
            if (isCheckVoid == false || ((Blocks[offset] is VoidEntity) == false))
            {

                Blocks[offset].ShowBlockResource();
                showingBlocks.Add(offset);

                if (Blocks[offset].IsTransparent || tilemap.HasTile(offset) == false)
                {
                    CheckCellNeighbors(tilemap, playerPosition, offset, showingBlocks, true);
                }
            }

        }
    }
}
