using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One patrol path of a drone: points placed under the drones' parent on the spider.
/// </summary>
[Serializable]
public class DroneWaypointList
{
    public List<Transform> Point = new List<Transform>();
}
