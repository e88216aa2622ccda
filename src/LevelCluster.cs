using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Base for placing clusters of one vein type inside a zone; subclasses decide how clusters grow
/// and when more are needed.
/// </summary>
public abstract class LevelCluster<T> : IZoneCluster where T : LevelVeinData
{
    public LevelCluster(ZoneDescription description, GizmosRender render)
    {
        Description = description;
        Render = render;
    }

    protected ZoneDescription Description;
    protected GizmosRender Render;
    /// <summary>
    /// Seeded from the current clock, so two instances built in the same millisecond and second
    /// share a sequence.
    /// </summary>
    protected System.Random Random = new System.Random(DateTime.UtcNow.Millisecond + DateTime.UtcNow.Second);
    private IDictionary<T, int> GeneratedBlocks = new Dictionary<T, int>();

    /// <summary>
    /// Минимальное количество блоков в кластере, может быть неактуально будет.
    /// </summary>
    const int MinBlocksCountForGeneration = 40;

    /// <summary>
    /// Builds a cluster at pos, rejects it when it lies within distance of a new cluster or
    /// overlaps an old one, then seeds it with at least one resource cell.
    /// </summary>
    private bool TryCreateCluster(Vector3Int pos, Func<Vector3Int, bool> posIsAvailable, T veinData, IList<ClusterData> collectionForNewClusters, IList<ClusterData> oldCollection, int startIdValue, int distance)
    {
        var cluster = new BoundsInt(pos, Vector3Int.zero);
        IEnumerable<Vector3Int> clusterAllPositions = cluster.GetAllPositions();
        while (true)
        {
            int count = 0;
            // Halves the bounds until every cell in them is available; with a zero starting size
            // the bounds hold just pos, which the caller found available, and the loop ends at once.
            for (int i = 0; i < clusterAllPositions.Count(); i++)
                if (posIsAvailable(clusterAllPositions.ElementAt(i)))
                    count++;
            if (clusterAllPositions.Count() <= count)
                break;
            else
                cluster.size /= 2;
        }

        for (int i = 0; i < collectionForNewClusters.Count; i++)
            if (Vector3.Distance(collectionForNewClusters[i].ClusterBounds.position, cluster.position) < distance)
                return false;

        foreach (var prepareCluster in oldCollection)
            if (prepareCluster.ClusterBounds.Intersects(cluster))
                return false;

        var newClaster = new ClusterData()
        {
            ClusterBounds = cluster,
            VeinData = veinData,
            ResourcePosition = new List<Vector3Int>(),
            ResourceCount = new List<int>()
        };
        // Ids run on from startIdValue in insertion order, e.g. start 10 with 3 clusters already
        // present gives 13.
        newClaster.Id = startIdValue + collectionForNewClusters.Count;
        collectionForNewClusters.Add(newClaster);

        // Repeats until at least one cell is taken; if no cell in the bounds is ever available
        // this loop never ends.
        while (newClaster.ResourcePosition.Count == 0)
        {
            foreach (var clusterPos in newClaster.ClusterBounds.GetAllPositions())
            {
                if (newClaster.ResourcePosition.Contains(clusterPos))
                    continue;

                // The first cell may be anywhere; later cells must be within absolute distance 1
                // of a taken cell, so the cluster stays connected.
                if (newClaster.ResourcePosition.Count <= 0 || newClaster.ResourcePosition.Any(point => (point - clusterPos).GetAbsoluteDistance() <= 1))
                {

                    if (GetCanSetBlock(veinData) && posIsAvailable(clusterPos))
                    {
                        newClaster.ResourcePosition.Add(clusterPos);
                        newClaster.ResourceCount.Add(0);
                    }
                }
            }
        }
        PrepareCreatedCluster(veinData, newClaster);
        return true;
    }

    /// <summary>
    /// Passes in a row without any new cell or ore after which growth is given up.
    /// </summary>
    const int MaxStalledPasses = 20;

    /// <summary>
    /// Grows the vein's clusters among the given cells. Up to VeinsCount clusters are seeded at
    /// free cells in random order, each keeping about MinBlocksCountForGeneration cells around it
    /// from the next seed; then every new cluster grows pass after pass while the vein still wants
    /// more (CanPrepareClusters). A cell inside another cluster's bounds is never available, so
    /// clusters don't overlap. Growth also stops when the clusters stopped growing, when span has
    /// passed (a zero span sets no limit) or when token is cancelled. The new clusters are added
    /// to clusters.
    /// </summary>
    public void Prepare(IEnumerable<Vector3Int> positions, LevelVeinData veinData, TimeSpan span, CancellationToken token, IList<ClusterData> clusters, string zoneName)
    {
        var vein = (T)veinData;
        var free = new List<Vector3Int>(positions);
        var freeSet = new HashSet<Vector3Int>(free);
        var newClusters = new List<ClusterData>();
        var startTime = DateTime.UtcNow;
        var seedDistance = (int)Math.Sqrt(MinBlocksCountForGeneration);

        Func<Vector3Int, bool> AvailableFor(ClusterData owner) => position =>
        {
            if (!freeSet.Contains(position))
                return false;

            // A cluster still being seeded holds no cell yet and claims no bounds.
            var cell = new BoundsInt(position, Vector3Int.zero);
            return !clusters.Any(x => x != owner && x.ResourcePosition.Count > 0 && x.ClusterBounds.Intersects(cell))
                && !newClusters.Any(x => x != owner && x.ResourcePosition.Count > 0 && x.ClusterBounds.Intersects(cell));
        };

        for (int i = free.Count - 1; i > 0; i--)
        {
            var j = Random.Next(0, i + 1);
            (free[i], free[j]) = (free[j], free[i]);
        }

        bool TrySeed()
        {
            var isAvailable = AvailableFor(null);
            for (int i = 0; i < free.Count; i++)
                if (isAvailable(free[i]) && TryCreateCluster(free[i], isAvailable, vein, newClusters, clusters, clusters.Count, seedDistance))
                    return true;
            return false;
        }

        int Progress() => newClusters.Sum(x => x.ResourcePosition.Count + x.GeneratedOre);

        var canSeed = true;
        var itteration = 0;
        var stalledPasses = 0;
        while (!token.IsCancellationRequested && (span <= TimeSpan.Zero || DateTime.UtcNow - startTime < span))
        {
            while (canSeed && newClusters.Count < vein.VeinsCount)
                canSeed = TrySeed();

            if (newClusters.Count == 0 || !CanPrepareClusters(vein))
                break;

            var progress = Progress();
            for (int i = 0; i < newClusters.Count; i++)
                ContinuePrepareCluster(newClusters[i], vein, AvailableFor(newClusters[i]), itteration, span, token);
            itteration++;

            stalledPasses = Progress() == progress ? stalledPasses + 1 : 0;
            if (stalledPasses >= MaxStalledPasses)
                break;
        }

        for (int i = 0; i < newClusters.Count; i++)
            clusters.Add(newClusters[i]);

        GeneratedBlocks[vein] = newClusters.Sum(x => x.ResourcePosition.Count);
        if (Render && newClusters.Count > 0)
            Render.SetText(Description, newClusters[0].ClusterBounds.position, zoneName + ": " + GeneratedBlocks[vein]);
    }

    protected virtual void PrepareCreatedCluster(T vein, ClusterData cluster) { }
    protected abstract void ContinuePrepareCluster(ClusterData cluster, T vein, Func<Vector3Int, bool> posIsAvailable, int itteration, TimeSpan span, CancellationToken token);
    protected abstract bool CanPrepareClusters(T vein);

    /// <summary>
    /// With a single vein every cell is accepted; otherwise each cell has a one in two chance.
    /// </summary>
    protected virtual bool GetCanSetBlock(T VeinData)
    {
        return VeinData.VeinsCount == 1 || Random.Next(0, 2) == 1;
    }
}
