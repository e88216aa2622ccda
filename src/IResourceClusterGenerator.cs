using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Grows vein clusters in zones and keeps them per zone.
/// </summary>
public interface IResourceClusterGenerator
{
    IList<ClusterData> this[ZoneDescription zone] { get; }

    void Prepare<T>(IEnumerable<Vector3Int> positions, T veinData, ZoneDescription zone, TimeSpan span, CancellationToken token, string zoneName) where T : LevelVeinData;
}
