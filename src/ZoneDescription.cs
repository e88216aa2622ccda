using System.Collections.Generic;
using Balance;
using UnityEngine;

/// <summary>
/// One distance band around a biome entrance: its block mix, void veins, ore veins and whether it
/// may hold a relic.
/// </summary>
public class ZoneDescription : BalanceObject
{
    /// <summary>
    /// Shared by every zone; generation runs on several threads, so it is used under a lock.
    /// </summary>
    private static readonly System.Random Random = new System.Random();

    /// <summary>
    /// Kept equal to the asset name, so it can be read off the main thread during generation.
    /// </summary>
    public string Name;
    public int MinDistanceFromEnterPoint;
    public int MaxDistanceFromEnterPoint;
    /// <summary>
    /// Weights of the block tiers: index 0 to 2 are the biome's first to third block.
    /// </summary>
    public List<float> Block = new List<float>();
    public List<LevelVoidData> Voids = new List<LevelVoidData>();
    public List<LevelResourceData> Resources = new List<LevelResourceData>();
    public bool IsCanPlacingRelic;

    /// <summary>
    /// The min and max distance from the entrance as one range.
    /// </summary>
    public Vector2Int DistanceFromEnterPoint => new Vector2Int(MinDistanceFromEnterPoint, MaxDistanceFromEnterPoint);

    /// <summary>
    /// Rolls a block tier index by the Block weights.
    /// </summary>
    public int GetBlock()
    {
        lock (Random)
        {
            return Random.Weight(out _, Block.ToArray());
        }
    }

    private void OnEnable()
    {
        Name = name;
    }
}
