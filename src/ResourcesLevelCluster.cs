/*
 * Plans ore for resource veins on clusters grown by LevelCluster. Each new cluster starts with
 * ResourcesCountInBlock.x ore. While a vein is in its chance phase, each pass may add single ore,
 * with odds that shrink as passes go on. Once the vein leaves that phase through
 * PreparedResources, calls instead top up cells or add one cell with a random ore count. The
 * per-vein tally in ResourcesCountInPreparedClusters spans all clusters and calls on this instance
 * and caps the total at OreQuantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class ResourcesLevelCluster : LevelCluster<LevelResourceData>
{
    public ResourcesLevelCluster(ZoneDescription description, GizmosRender render) : base(description, render) { }

    /// <summary>
    /// Количество ресурсов которое уже было сгренерировано
    /// </summary>
    private IDictionary<LevelResourceData, int> GeneratedResourcesCount = new Dictionary<LevelResourceData, int>();

    /// <summary>
    /// Количество тайлов в кластере по ресурсам
    /// </summary>
    private IDictionary<LevelResourceData, int> ResourcesCountInPreparedClusters = new Dictionary<LevelResourceData, int>();

    /// <summary>
    /// Количество кластеров которые уже готовы к генерации
    /// </summary>
    private IDictionary<LevelResourceData, int> PreparedClustersCount = new Dictionary<LevelResourceData, int>();
    /// <summary>
    /// Количество итераций на распределение ресурсов
    /// </summary>
    private IDictionary<LevelResourceData, int> ItterationsClustersCount = new Dictionary<LevelResourceData, int>();

    /// <summary>
    /// Veins that have left the chance phase; for these, each call first tries a top-up or one new
    /// cell.
    /// </summary>
    private IList<LevelResourceData> PreparedResources = new List<LevelResourceData>();

    protected override void PrepareCreatedCluster(LevelResourceData vein, ClusterData cluster)
    {
        base.PrepareCreatedCluster(vein, cluster);

        if (!ItterationsClustersCount.ContainsKey(vein))
            ItterationsClustersCount.Add(vein, vein.ResourcesCountInBlock.y - vein.ResourcesCountInBlock.x);

        // These entries appear with a vein's first cluster, so CanPrepareClusters is false before
        // any cluster exists.
        if (!ResourcesCountInPreparedClusters.ContainsKey(vein))
            ResourcesCountInPreparedClusters.Add(vein, 0);

        if (!PreparedClustersCount.ContainsKey(vein))
            PreparedClustersCount.Add(vein, 0);

        PreparedClustersCount[vein]++;
        int min = vein.ResourcesCountInBlock.x;
        // The tally and GeneratedOre grow by min once per cluster, while every cell still at zero
        // is set to min. So three zero cells with min 2 add 6 to the cells but 2 to the tally.
        ResourcesCountInPreparedClusters[vein] += min;
        for (int i = 0; i < cluster.ResourceCount.Count; i++)
            if (cluster.ResourceCount[i] == 0)
            {
                cluster.ResourceCount[i] = min;
            }
        cluster.GeneratedOre = min;
    }

    protected override void ContinuePrepareCluster(ClusterData cluster, LevelResourceData vein, Func<Vector3Int, bool> posIsAvailable, int itteration, TimeSpan span, CancellationToken token)
    {

        bool CheckBounds(IEnumerable<Vector3Int> positions)
        {
            foreach (var item in positions)
                if (posIsAvailable(item) == false)
                    return false;
            return true;
        }

        bool SetBounds(Vector3Int expand)
        {
            var cluster_bounds = cluster.ClusterBounds.Expand(expand);
            if (CheckBounds(cluster_bounds.GetAllPositions()))
            {
                cluster.ClusterBounds = cluster_bounds;
                return true;
            }
            return false;
        }

        System.Random rand = new System.Random();
        // Nothing more is added once the vein's tally has reached OreQuantity.
        if (vein.OreQuantity - ResourcesCountInPreparedClusters[vein] <= 0)
            return;

        if (posIsAvailable.Invoke(cluster.ClusterBounds.position) == false)
        {
            var pos = cluster.ClusterBounds.position;
            Debug.LogError(pos + " not available!");
            return;
        }

        if (PreparedResources.Contains(vein))
        {
            // Top-up path: when the vein has less than a min-sized batch left and the cluster's
            // cells can still hold one more ore at y each, one ore goes to the first cell below y.
            if (vein.OreQuantity - ResourcesCountInPreparedClusters[vein] < vein.ResourcesCountInBlock.x
            && cluster.GeneratedOre + 1 <= vein.ResourcesCountInBlock.y * cluster.ResourcePosition.Count)
            {
                ResourcesCountInPreparedClusters[vein]++;
                cluster.GeneratedOre++;
                for (int i = 0; i < cluster.ResourceCount.Count; i++)
                {
                    if (cluster.ResourceCount[i] < vein.ResourcesCountInBlock.y)
                    {
                        cluster.ResourceCount[i]++;
                        break;
                    }
                }
                return;
            }
            else
            {
                // Otherwise the cluster grows by exactly one cell. Random widenings are accepted
                // only when every cell stays available. One counter, i_exp, stops widening at 10
                // and whole passes at 100, and a free neighbouring cell is then taken by coin
                // flip.
                int need_count = cluster.ResourcePosition.Count + 1;
                int i_exp = 0;
                while (cluster.ResourcePosition.Count < need_count)
                {
                    while (cluster.ClusterBounds.GetAllPositions().Count() < need_count)
                    {
                        i_exp++;
                        if (i_exp >= 10)
                            break;
                        var expand = Vector3Int.zero;
                        do
                        {
                            expand.x = Random.Next(-1, 2);
                            expand.y = Random.Next(-1, 2);
                        } while (SetBounds(expand) == false);
                    }

                    foreach (var clusterPos in cluster.ClusterBounds.GetAllPositions())
                    {
                        if (cluster.ResourcePosition.Contains(clusterPos))
                            continue;

                        if (cluster.ResourcePosition.Count <= 0 || cluster.ResourcePosition.Any(point => (point - clusterPos).GetAbsoluteDistance() <= 1))
                        {
                            if (GetCanSetBlock(vein))
                            {
                                cluster.ResourcePosition.Add(clusterPos);
                                cluster.ResourceCount.Add(0);
                                if (cluster.ResourcePosition.Count >= need_count)
                                {
                                    // The count is drawn from [x, y), since Next excludes y, then
                                    // clamped to between 1 and what the vein has left, then
                                    // trimmed by CheckCount. The earlier return leaves at least 1,
                                    // so the clamp range is valid.
                                    int count = CheckCount(vein,
                                        System.Math.Clamp(rand.Next(vein.ResourcesCountInBlock.x, vein.ResourcesCountInBlock.y),
                                        1, vein.OreQuantity - ResourcesCountInPreparedClusters[vein])
                                        );

                                    if (count <= 0)
                                        return;
                                    cluster.ResourceCount[cluster.ResourcePosition.IndexOf(clusterPos)] += count;
                                    cluster.GeneratedOre += count;
                                    ResourcesCountInPreparedClusters[vein] += count;
                                    return;
                                }
                            }
                        }
                    }

                    // When this loop gives up without a new cell, control falls through to the
                    // chance phase below.
                    if (++i_exp >= 100)
                        break;
                }
            }
        }

        float percent = 0;
        // The chance falls linearly with the pass: with x 2 and y 5 it is 1 on pass 0, 2/3 on pass
        // 1 and 0 on pass 3. When x equals y, any pass after 0 gives a non-positive value.
        if (itteration > 0)
            percent = (1f / (vein.ResourcesCountInBlock.y - vein.ResourcesCountInBlock.x)) * (vein.ResourcesCountInBlock.y - vein.ResourcesCountInBlock.x - itteration);
        else
            percent = 1;
        // A failed roll moves the vein into PreparedResources for all later calls.
        if (percent <= 0 || rand.NextDouble() > percent)
        {
            PreparedResources.Add(vein);
            return;
        }
        // SetResourceChance decides whether one more ore goes to the first cell below y; this test
        // compares the cluster's whole GeneratedOre with y.
        if (rand.NextDouble() <= vein.SetResourceChance
        && cluster.GeneratedOre < vein.ResourcesCountInBlock.y)
        {
            ItterationsClustersCount[vein]++;
            ResourcesCountInPreparedClusters[vein]++;
            cluster.GeneratedOre++;
            for (int i = 0; i < cluster.ResourceCount.Count; i++)
            {
                if (cluster.ResourceCount[i] < vein.ResourcesCountInBlock.y)
                {
                    cluster.ResourceCount[i]++;
                    break;
                }
            }
        }
    }

    protected override bool CanPrepareClusters(LevelResourceData vein)
    {
        // False before the vein's first cluster and once the tally reaches OreQuantity.
        return ResourcesCountInPreparedClusters.ContainsKey(vein) && ResourcesCountInPreparedClusters[vein] < vein.OreQuantity;
    }

    private int CheckCount(LevelResourceData vein, int count)
    {
        // Lowers count until it fits what the vein has left: OreQuantity 10, tally 8 and count 4
        // give 2, while a full tally gives 0 or less.
        while (ResourcesCountInPreparedClusters[vein] + count > vein.OreQuantity)
        {
            count--;
        }
        return count;
    }
}
