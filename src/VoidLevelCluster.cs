/*
 * Grows void clusters cell by cell. When a cluster's bounds hold no more available cells than it
 * already has, a pass widens them by one random non-zero step. It then adds, by coin flip,
 * available cells that are the same as or orthogonally next to an existing cell. VoidsInCluster
 * counts the cells added per cluster here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class VoidLevelCluster : LevelCluster<LevelVoidData>
{
    public VoidLevelCluster(ZoneDescription description, GizmosRender render) : base(description, render) { }

    private IDictionary<ClusterData, int> VoidsInCluster = new Dictionary<ClusterData, int>();

    protected override void ContinuePrepareCluster(ClusterData cluster, LevelVoidData vein, Func<Vector3Int, bool> posIsAvailable, int itteration, TimeSpan span, CancellationToken token)
    {
        if (!VoidsInCluster.ContainsKey(cluster))
            VoidsInCluster.Add(cluster, 0);

        // The inner check returns at y-1 before adding, so with y 5 at most 4 cells come from this
        // method.
        if (VoidsInCluster[cluster] >= vein.CountInTheVein.y)
            return;

        if (cluster.ClusterBounds.GetAllPositions().Count(posIsAvailable) <= cluster.ResourcePosition.Count)
        {
            var expand = new Vector3Int(Random.Next(-1, 2), Random.Next(-1, 2));
            while (expand == Vector3Int.zero)
            {
                expand = new Vector3Int(Random.Next(-1, 2), Random.Next(-1, 2));
            }
            cluster.ClusterBounds = cluster.ClusterBounds.Expand(expand);
        }

        foreach (var clusterPos in cluster.ClusterBounds.GetAllPositions())
        {
            if (Random.Next(0, 2) == 0)
                continue;
            bool setBlock = cluster.ResourcePosition.Count == 0;
            for (int i = 0; i < cluster.ResourcePosition.Count; i++)
                if ((clusterPos - cluster.ResourcePosition[i]).sqrMagnitude <= 1)
                {
                    setBlock = true;
                    break;
                }
            if (setBlock)
            {
                if (VoidsInCluster[cluster] >= vein.CountInTheVein.y - 1)
                    return;
                if (cluster.ResourcePosition.Contains(clusterPos) == false && posIsAvailable.Invoke(clusterPos))
                {
                    cluster.ResourcePosition.Add(clusterPos);
                    cluster.GeneratedBlocks++;
                    VoidsInCluster[cluster]++;
                }
            }
        }
    }

    protected override bool CanPrepareClusters(LevelVoidData vein)
    {
        // The target is drawn from [x, y-1), so x 3 and y 8 give 3 to 6. Clusters tracked from
        // earlier calls on this instance also count toward VeinsCount.
        int rand = Random.Next(vein.CountInTheVein.x, vein.CountInTheVein.y - 1);
        return VoidsInCluster.Count < vein.VeinsCount || VoidsInCluster.Any(x => x.Value <= rand);
    }
}
