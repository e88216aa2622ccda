/*
 * Finds the position of the first waypoint whose data asset is the given one, logging an error and
 * returning zero when none matches.
 */
using UnityEngine;

public class WaypointsHolder : PointsHolder<Waypoint>
{
    public Vector2 GetPosition(WaypointData point)
    {
        for (int i = 0; i < Points.Count; i++)
        {
            if (Points[i].PointData == point)
            {
                return Points[i].transform.position;
            }
        }
        
        Log.e($"ERROR! Can't find point with data {point}");
        return Vector2.zero;
    }
}
