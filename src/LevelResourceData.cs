using System;
using UnityEngine;

/// <summary>
/// Ore vein: OreQuantity ore spread over its clusters, ResourcesCountInBlock.x to .y in a cell.
/// </summary>
[Serializable]
public class LevelResourceData : LevelVeinData
{
    public Vector2Int ResourcesCountInBlock = new Vector2Int(1, 3);
    public int OreQuantity = 10;
    /// <summary>
    /// Chance, from 0 to 1, that a growth step adds one more ore to the cluster.
    /// </summary>
    public float SetResourceChance = 0.5f;
    /// <summary>
    /// Filled from the biome's base or rare resource when the zone is generated.
    /// </summary>
    public DraggingResourceDescription Description;
}
