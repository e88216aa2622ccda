using System;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Balance of one biome: its block tiers and health, resource kinds, relic pool, zones and room
/// templates by size.
/// </summary>
public class BiomeDescription : BalanceObject
{
    /// <summary>
    /// Kept equal to the asset name, so metadata stored under Name is found again by name.
    /// </summary>
    public string Name;
    public DraggingRelicDescription[] Relics = Array.Empty<DraggingRelicDescription>();
    public ZoneDescription[] Zones = Array.Empty<ZoneDescription>();

    [Header("Blocks")]
    public int HPBlock1 = 1;
    public int HPBlock2 = 2;
    public int HPBlock3 = 3;
    public BlockDescription EnterToDungeonBlock;
    public BlockDescription UnbreakableBlock;
    public BlockDescription FirstBlock;
    public BlockDescription SecondBlock;
    public BlockDescription ThirdBlock;
    public TileBase BackgroundTile;

    [Header("Resources")]
    public DraggingResourceDescription BaseResType;
    public DraggingResourceDescription RareResType;

    [Header("Background")]
    public Sprite[] BackgroundObjectsTilesetSheets;
    public int BacgroundElementsCountInRoom;

    [Header("Rooms")]
    public List<RoomSize> RoomSizes = new List<RoomSize>();

    /// <summary>
    /// The room templates of the given size, or null when the biome has none.
    /// </summary>
    public RoomSize this[RoomSizeTag size]
    {
        get
        {
            for (int i = 0; i < RoomSizes.Count; i++)
            {
                if (RoomSizes[i].Size == size)
                {
                    return RoomSizes[i];
                }
            }

            return null;
        }
    }

    private void OnEnable()
    {
        Name = name;
    }

    [Serializable]
    public class RoomSize
    {
        public RoomSizeTag Size;
        public RoomDescription[] Rooms;
    }

    /// <summary>
    /// Layout codes written by generation: block tiers, exit and enter cells, cells a zone block
    /// may take, and a cell where rooms could not be combined.
    /// </summary>
    public enum BlockTypes : byte
    {
        Exit = 3,
        Block1 = 4,
        Block2 = 5,
        Block3 = 6,
        Error = 8,
        PlacingBlock = 9
    }
}
