using System;
using System.Collections.Generic;

/// <summary>
/// The waypoints enemies spawned at points of one tag follow toward the hub.
/// </summary>
[Serializable]
public class SpawnTagPaths
{
    public PointTag SpawnTag;
    public List<Waypoint> Path = new List<Waypoint>();
}
