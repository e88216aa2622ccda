/*
 * Mutable record of one generated cluster: its bounds, cells, per-cell counts, vein data and
 * running ore and block totals, filled in by the cluster generators.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ClusterData
{
    public int Id;
    public BoundsInt ClusterBounds;
    public List<Vector3Int> ResourcePosition;
    public List<int> ResourceCount;
    public LevelVeinData VeinData;
    public int GeneratedOre;
    public int GeneratedBlocks;
}
