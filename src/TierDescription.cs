/*
 * Balance data for one tier: parallax, biome and story room spawn settings, wall tile and
 * generation numbers.
 */
using Balance;
using System.Collections.Generic;
using UnityEngine;
public class TierDescription : BalanceObject
{
    public string Name;
    public TierParallax TierParallax;
    public List<BiomeSpawnSettings> Biomes;
    public StoryRoomSpawnSettings StoryRooms;
    public SiblingTileRule WallTile;
    //Gen settings
    public Vector2Int Position;
    public int MineCount;
    public int DistanceBetweenCaves;
    public int AdditiveDistancePerWowLocation = 5; 

    private void OnEnable()
    {
        // Copies the asset's own name into Name each time the object is enabled, overwriting any
        // value set in the inspector.
        Name = name;
    }
}
