using System.Collections.Generic;
using Balance;
using Physics.Triggers;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Balance data for the world, listing its tiers, the boundary trigger prefab and generation
/// distances.
/// </summary>
public class WorldDescription : BalanceObject
{
    public GeneratedClustersLimitBorderDescription DemoBorders;
    
    public List<TierDescription> Tiers;

    public Trigger TierChangeLine;
    
    public TileBase TransparentTile;

    public int DistanceToHubForGenerationLevel;

    public int DistanceToHubForGenerationWallBlock;

    /// <summary>
    /// The home base placed at the start of the world; none when unassigned.
    /// </summary>
    public HubDescription Hub;
    
    /// <summary>
    /// Counted once each time the player changes tier.
    /// </summary>
    [Header("Stats")] 
    public SDK.Stat StatClouds;
}
