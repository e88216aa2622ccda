/*
 * Returns the position of a randomly chosen spawn point carrying a given tag.
 */
using UnityEngine;

public class SpawnPointsHolder : PointsHolder<EnemySpawnPoint>
{
    public Vector2 GetAnyPosition(PointTag point)
    {
        var pointsCount = 0;
        for (int i = 0; i < Points.Count; i++)
        {
            if (Points[i].Tag == point)
            {
                pointsCount++;
            }
        }

        // The integer Random.Range excludes its upper bound, so with 3 matching points the index
        // is 0, 1 or 2; with none it is 0, and the second loop finds nothing.
        var index = Random.Range(0, pointsCount);

        var j = 0;
        for (int i = 0; i < Points.Count; i++)
        {
            if (Points[i].Tag == point)
            {
                if (index == j)
                {
                    return Points[i].transform.position;
                }

                j++;
            }
        }
        
        Log.e($"ERROR! Can't find point with tag {point}");
        return Vector2.zero;
    }
}
