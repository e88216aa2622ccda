/*
 * Gives each relic vein a single ore: the first cluster this instance creates for a vein gets
 * GeneratedOre 1, and every later one gets 0. Clusters never grow here. Once a vein has a cluster,
 * CanPrepareClusters turns false, so the base loop stops right after seeding.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class RelicLevelCluster : LevelCluster<LevelRelicData>
{
    public RelicLevelCluster(ZoneDescription description, GizmosRender render) : base(description, render)
    {
        PlacedRelic = new Dictionary<LevelRelicData, bool>();
        PreparedRelic = new Dictionary<LevelRelicData, bool>();
    }

    ~RelicLevelCluster()
    {
        PlacedRelic.Clear();
        PreparedRelic.Clear();
    }

    private IDictionary<LevelRelicData, bool> PlacedRelic;
    private IDictionary<LevelRelicData, bool> PreparedRelic;

    protected override void ContinuePrepareCluster(ClusterData cluster, LevelRelicData vein, Func<Vector3Int, bool> posIsAvailable, int itteration, TimeSpan span, CancellationToken token)
    {
    }

    protected override bool CanPrepareClusters(LevelRelicData vein)
    {
        return PreparedRelic.ContainsKey(vein) == false || PreparedRelic[vein] == false;
    }

    protected override void PrepareCreatedCluster(LevelRelicData vein, ClusterData cluster)
    {
        base.PrepareCreatedCluster(vein, cluster);

        if (PreparedRelic.ContainsKey(vein) == false)
            PreparedRelic.Add(vein, false);

        // PreparedRelic is false only before the vein's first cluster, so only that cluster gets
        // the ore.
        cluster.GeneratedOre = PreparedRelic[vein] ? 0 : 1;
        PreparedRelic[vein] = true;
    }

}
