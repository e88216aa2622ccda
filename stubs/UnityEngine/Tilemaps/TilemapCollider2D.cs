// Stand-in for UnityEngine.Tilemaps' TilemapCollider2D (UnityEngine.TilemapModule): one box per occupied cell of the
// Tilemap on the same GameObject; Physics2D reads these boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TilemapCollider2D : Collider2D
    {
        // Boxes of the occupied cells that may reach into min..max (all cells for an unbounded area).
        internal override void AddShapes(List<Shape2D> shapes, Vector2 min, Vector2 max)
        {
            Tilemap tilemap = GetComponent<Tilemap>();
            if (tilemap == null || !(min.x <= max.x && min.y <= max.y))
            {
                return;
            }
            BoundsInt cells = tilemap.cellBounds;
            int xMin = cells.min.x;
            int yMin = cells.min.y;
            int xMax = cells.max.x - 1;
            int yMax = cells.max.y - 1;
            if (!float.IsInfinity(min.x) && !float.IsInfinity(min.y) && !float.IsInfinity(max.x) && !float.IsInfinity(max.y))
            {
                // The cells under the area's corners, one more all round for rotated or scaled grids.
                Vector3Int[] corners =
                {
                    tilemap.WorldToCell(new Vector3(min.x, min.y, 0f)), tilemap.WorldToCell(new Vector3(max.x, min.y, 0f)),
                    tilemap.WorldToCell(new Vector3(min.x, max.y, 0f)), tilemap.WorldToCell(new Vector3(max.x, max.y, 0f))
                };
                xMin = Math.Max(xMin, Math.Min(Math.Min(corners[0].x, corners[1].x), Math.Min(corners[2].x, corners[3].x)) - 1);
                yMin = Math.Max(yMin, Math.Min(Math.Min(corners[0].y, corners[1].y), Math.Min(corners[2].y, corners[3].y)) - 1);
                xMax = Math.Min(xMax, Math.Max(Math.Max(corners[0].x, corners[1].x), Math.Max(corners[2].x, corners[3].x)) + 1);
                yMax = Math.Min(yMax, Math.Max(Math.Max(corners[0].y, corners[1].y), Math.Max(corners[2].y, corners[3].y)) + 1);
            }
            for (int z = cells.min.z; z < Math.Max(cells.max.z, cells.min.z + 1); z++)
            {
                for (int y = yMin; y <= yMax; y++)
                {
                    for (int x = xMin; x <= xMax; x++)
                    {
                        Vector3Int cell = new Vector3Int(x, y, z);
                        if (!tilemap.HasTile(cell))
                        {
                            continue;
                        }
                        // The cell's corners in world space (they follow the grid's scale and turn).
                        Vector2 a = tilemap.CellToWorld(cell);
                        Vector2 b = tilemap.CellToWorld(new Vector3Int(x + 1, y, z));
                        Vector2 c = tilemap.CellToWorld(new Vector3Int(x + 1, y + 1, z));
                        Vector2 d = tilemap.CellToWorld(new Vector3Int(x, y + 1, z));
                        Shape2D box = Shape2D.Polygon(a, b, c, d);
                        if (box.AabbOverlaps(min, max))
                        {
                            shapes.Add(box);
                        }
                    }
                }
            }
        }
    }
}
