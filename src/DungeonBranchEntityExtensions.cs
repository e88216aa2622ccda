/*
 * Applies area damage around a world position. Cells on the circle of the given radius around its
 * cell are sorted into breakable blocks and unbreakable positions. Each breakable block that is
 * not shadowed takes damage, and blocks that die yield their loot and are disposed. Positions of
 * damaged blocks come back through blockPositions, and the gathered loot is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector3Int = UnityEngine.Vector3Int;

public static class DungeonBranchEntityExtensions
{
    public static IList<ResourceEntity> DestroyPerRadius(this DungeonBranchEntity dungeon, out List<Vector3Int> blockPositions, Vector2 startPosition, int radius, bool isStopIfUnbreakableBlock, int damage, int additiveLootQuantity = 0)
    {
        List<BlockEntity> blocks = new List<BlockEntity>();
        var resources = new List<ResourceEntity>();
        blockPositions = new List<Vector3Int>();

        Vector3Int centerPosition = dungeon.GetCellPosition(startPosition);
        List<Vector3Int> unbreakableBlocks = new List<Vector3Int>();

        IList<Vector3Int> points = Vector3Extensions.GetCirclePoints(centerPosition, radius);
        for (int i = 0; i < points.Count; i++)
        {
            if (dungeon.TryGetBlock(points[i], out BlockEntity block, false))
            {
                if (block.IsBreakable)
                    blocks.Add(block);
                else
                    unbreakableBlocks.Add(points[i]);
            }
        }
        foreach (var block in blocks)
        {
            bool isHidden = false;
            if (isStopIfUnbreakableBlock)
            {
                #region Скрыт ли блок необрабатываемыми
                for (int i = 0; i < unbreakableBlocks.Count; i++)
                {
                    // A block is shadowed when an unbreakable block lies in the same direction
                    // from the centre and nearer. With centre (0,0), unbreakable (1,1) and block
                    // (2,2), the normalized vectors match and 2 < 8, so the block is skipped.
                    if (Vector3.Normalize(centerPosition - unbreakableBlocks[i]) == Vector3.Normalize(centerPosition - block.BlockPosition))
                    {
                        if ((centerPosition - unbreakableBlocks[i]).sqrMagnitude < (centerPosition - block.BlockPosition).sqrMagnitude)
                        {
                            isHidden = true;
                            break;
                        }
                    }
                }
                #endregion
            }

            if (!isHidden)
            {
                block.TakeDamage(damage, startPosition);
                blockPositions.Add(block.BlockPosition);
            }

            // Hidden blocks are neither damaged nor looted; a null loot result adds nothing.
            if (block.IsDeath && !isHidden)
            {
                var resource = block.GetResource(startPosition, additiveLootQuantity);
                if (resource != null)
                    resources.AddRange(resource);
                block.Dispose();
            }
        }

        return resources;
    }
}
