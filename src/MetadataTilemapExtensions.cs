/*
 * Tilemap helpers that collect the occupied cell positions of a grid's first child tilemap,
 * compute their bounding box, and filter them to cells holding a tile with a given name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class MetadataTilemapExtensions
{
    /// <summary>
    /// Needs at least one position, since positions[0] seeds both bounds; for example, (2,5),
    /// (-1,3) and (4,0) give min (-1,0) and max (4,5).
    /// </summary>
    public static void GetRealTilemapSize(this IList<Vector2Int> positions, out Vector2Int min, out Vector2Int max)
    {
        max = positions[0];
        min = positions[0];

        for (var i = 0; i < positions.Count; i++)
        {
            if (positions[i].x > max.x)
            {
                max.x = positions[i].x;
            }
            if (positions[i].y > max.y)
            {
                max.y = positions[i].y;
            }
            if (positions[i].x < min.x)
            {
                min.x = positions[i].x;
            }
            if (positions[i].y < min.y)
            {
                min.y = positions[i].y;
            }
        }
    }

    public static IList<Vector2Int> GetTilesPosition(this Grid grid)
    {
        // Only the first Tilemap found in the grid's children is read.
        var tilemap = grid.GetComponentInChildren<Tilemap>();
        var positions = new List<Vector2Int>();
        foreach (var curPos in tilemap.cellBounds.allPositionsWithin)
        {
            if (tilemap.HasTile(curPos))
            {
                // The cast to Vector2Int drops the z coordinate.
                positions.Add((Vector2Int)curPos);
            }
        }

        return positions;
    }

    public static IList<Vector3Int> GetTileBlocks(TileBase tile, Grid grid, IList<Vector2Int> positions)
    {
        var result = new List<Vector3Int>();
        var tilemap = grid.GetComponentInChildren<Tilemap>();
        for (int x = 0; x < positions.Count; x++)
        {
            // Matches by tile name rather than by reference, so distinct tile assets with the same
            // name both match; the name is read from the fetched tile, so each position is
            // expected to hold one.
            if (tilemap.GetTile((Vector3Int)positions[x]).name == tile.name)
            {
                result.Add((Vector3Int)positions[x]);
            }
        }

        return result;
    }
}
