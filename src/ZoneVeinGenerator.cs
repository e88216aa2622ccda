/*
 * Routes vein data to cluster objects cached per zone, creating them on demand. Prepare asks
 * GetCluster for a cluster that matches the vein's type. GetCluster reuses one already in the
 * zone's list or builds one through the type-to-constructor table. Prepare then calls the
 * cluster's own Prepare with the shared Clusters list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class ZoneVeinGenerator
{
    /// <summary>
    /// Per-zone cache of the clusters created so far.
    /// </summary>
    IDictionary<ZoneDescription, IList<IZoneCluster>> ClusterZoneGenerator =
        new Dictionary<ZoneDescription, IList<IZoneCluster>>();

    /// <summary>
    /// Maps a vein's runtime type to the constructor of its cluster; no other type has an entry.
    /// </summary>
    IDictionary<Type, Func<ZoneDescription, GizmosRender, IZoneCluster>> SwitchCreatedClusters =
        new Dictionary<Type, Func<ZoneDescription, GizmosRender, IZoneCluster>>
        {
            { typeof(LevelResourceData), (zone, render) => new ResourcesLevelCluster(zone, render) },
            { typeof(LevelVoidData), (zone, render) => new VoidLevelCluster(zone, render) },
            { typeof(LevelRelicData), (zone, render) => new RelicLevelCluster(zone, render) },
        };

    public IList<ClusterData> Clusters;

    ZoneDescription Zone;
    GizmosRender Render;

    public ZoneVeinGenerator(ZoneDescription zone, GizmosRender render)
    {
        Clusters = new List<ClusterData>();
        Zone = zone;
        Render = render;
    }

    IZoneCluster GetCluster<T>(ZoneDescription zone, T vein) where T : LevelVeinData
    {
        // The lock covers creating the zone's list.
        lock(ClusterZoneGenerator)
        {
            if (!ClusterZoneGenerator.ContainsKey(zone))
            {
                ClusterZoneGenerator.Add(zone, new List<IZoneCluster>());
            }
        }
        
        // The reuse test picks the first cached cluster whose class derives from LevelCluster<T>,
        // where T is the compile-time vein type.
        var cluster = ClusterZoneGenerator[zone].IndexOf(cluster => cluster.GetType().IsSubclassOf(typeof(LevelCluster<T>)));
        if (cluster >= 0)
        {
            return ClusterZoneGenerator[zone][cluster];
        }

        foreach (var clusterCreator in SwitchCreatedClusters)
        {
            // The lookup uses the runtime type; for example, a LevelVoidData vein picks the
            // VoidLevelCluster constructor.
            if (GetType(vein) == clusterCreator.Key)
            {
                var newCluster = clusterCreator.Value.Invoke(zone, Render);
                ClusterZoneGenerator[zone].Add(newCluster);
                return newCluster;
            }
        }

        // Types with no constructor entry end here and yield null.
        Debug.Log("Not such cluster generator for type of " + typeof(T));
        return null;
    }

    Type GetType<T>(T vein) where T : LevelVeinData
    {
        // Any other subclass maps to LevelVeinData, which has no constructor entry.
        return vein switch
        {
            LevelResourceData => typeof(LevelResourceData),
            LevelVoidData => typeof(LevelVoidData),
            LevelRelicData => typeof(LevelRelicData),
            _ => typeof(LevelVeinData)
        };
    }

    public void Prepare<T>(IEnumerable<Vector3Int> positions, T veinData, ZoneDescription zone, TimeSpan span, CancellationToken token, string zoneName) where T : LevelVeinData
    {
        var newCluster = GetCluster(zone, veinData);
        // The same Clusters list is passed to every cluster's Prepare.
        newCluster.Prepare(positions, veinData, span, token, Clusters, zoneName);
    }
}
