/*
 * ScriptableObject that holds one level's tuning: size, block assets, tiles, generation delays,
 * background decoration settings and distance zones. GetZone picks uniformly at random among the
 * non-null zones whose inclusive range contains the distance. It returns null when no zone
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Balance/Level/LevelDescription")]
public class LevelDescription : AbstractDungeonDescription
{
    public DungeonSize Size;
    public BlockDescription UnbreakableBlockDescription;
    public TileBase TransparentBlockTile;
    
    [FormerlySerializedAs("EmptyBlockTile")] public TileBase BackgroundBlockTile;
    
    [HideInInspector] [SerializeField] public Sprite[] BackgroundObjectsTilesetSheets;
    [SerializeField] private Texture2D BackgroundObjectsTileset;

    public float TimeBetweenGenerateBlocks;

    public ZoneDescription GetZone(int distance)
    {
        // For zones [0,10] and [5,20], distance 7 matches both and each is returned half the time,
        // while distance 25 matches neither and gives null.
        var validZones = SpawningDescriptions
            .Where(x => x && x.MinDistanceFromEnterPoint <= distance && x.MaxDistanceFromEnterPoint >= distance)
            .ToArray();

        if (validZones.Any())
        {
            // Next's upper bound is exclusive, so every index from 0 to Length-1 can be chosen.
            return validZones[Random.Next(0, validZones.Length)];
        }

        return null;
    }
    public List<ZoneDescription> SpawningDescriptions = new();
    public int BackgroundObjectsCount = 50;
    
    public float TimeBetweenGenerateResources = 0.01f;

    private System.Random Random = new System.Random();
}
