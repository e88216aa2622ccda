/*
 * Holds one waypoint path per drone and the parent for spawned drones; an out-of-range index logs
 * an error and returns the first path, so the list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DronesWaypoints : MonoBehaviour
{
    [SerializeField] private List<DroneWaypointList> WaypointList;
    public Transform DronesParent;

    public DroneWaypointList GetWaypointsList(int index)
    {
        if (WaypointList.Count > index)
        {
            return WaypointList[index];
        }
        else
        {
            Log.e($"DronesWaypoints has no path with index {index}");
            return WaypointList[0];
        }
    }
}
