using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cluster bounds on the level grid. Here a bounds covers its cells from position to
/// position + size inclusive, so a bounds of size zero holds its one position cell.
/// </summary>
public static class BoundsIntExtensions
{
    public static IEnumerable<Vector3Int> GetAllPositions(this BoundsInt bounds)
    {
        var min = bounds.position;
        var max = bounds.position + bounds.size;
        for (int z = min.z; z <= max.z; z++)
        {
            for (int y = min.y; y <= max.y; y++)
            {
                for (int x = min.x; x <= max.x; x++)
                {
                    yield return new Vector3Int(x, y, z);
                }
            }
        }
    }

    /// <summary>
    /// Grows the bounds by one step per axis in the sign's direction: a negative step moves the
    /// lower side out, a positive one the upper side.
    /// </summary>
    public static BoundsInt Expand(this BoundsInt bounds, Vector3Int expand)
    {
        var position = bounds.position;
        var size = bounds.size;

        if (expand.x < 0) position.x += expand.x;
        if (expand.y < 0) position.y += expand.y;
        if (expand.z < 0) position.z += expand.z;

        size.x += Mathf.Abs(expand.x);
        size.y += Mathf.Abs(expand.y);
        size.z += Mathf.Abs(expand.z);

        return new BoundsInt(position, size);
    }

    /// <summary>
    /// True when the two bounds share at least one cell.
    /// </summary>
    public static bool Intersects(this BoundsInt bounds, BoundsInt other)
    {
        var min = bounds.position;
        var max = bounds.position + bounds.size;
        var otherMin = other.position;
        var otherMax = other.position + other.size;

        return min.x <= otherMax.x && otherMin.x <= max.x
            && min.y <= otherMax.y && otherMin.y <= max.y
            && min.z <= otherMax.z && otherMin.z <= max.z;
    }
}
