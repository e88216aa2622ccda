using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Points of a filled circle, as cells of the level grid or as points in the world.
/// </summary>
public static class Vector3Extensions
{
    /// <summary>
    /// Every cell within radius of the centre, the centre included.
    /// </summary>
    public static IList<Vector3Int> GetCirclePoints(Vector3Int center, int radius)
    {
        var points = new List<Vector3Int>();
        for (int x = -radius; x <= radius; x++)
        {
            for (int y = -radius; y <= radius; y++)
            {
                if (x * x + y * y <= radius * radius)
                {
                    points.Add(center + new Vector3Int(x, y));
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Points within radius of the centre on a grid of the given step, the centre included.
    /// </summary>
    public static IList<Vector2> GetCirclePoints(this Vector2 center, float radius, float step)
    {
        var points = new List<Vector2>();
        var count = Mathf.FloorToInt(radius / step);
        for (int x = -count; x <= count; x++)
        {
            for (int y = -count; y <= count; y++)
            {
                var offset = new Vector2(x * step, y * step);
                if (offset.sqrMagnitude <= radius * radius)
                {
                    points.Add(center + offset);
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Manhattan distance of a cell offset on the grid plane: (3, -4) gives 7.
    /// </summary>
    public static int GetAbsoluteDistance(this Vector3Int difference)
    {
        return Mathf.Abs(difference.x) + Mathf.Abs(difference.y);
    }
}
