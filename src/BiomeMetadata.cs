using UnityEngine;

/// <summary>
/// One generated biome copy: its combined layout codes, rooms, zones, placement and the state of
/// its wow content, changed as the player breaks blocks so a revisit rebuilds it as left.
/// </summary>
public class BiomeMetadata
{
    public string Name;
    public RoomSizeTag SizeTag;
    public RoomMetadata[] Rooms;
    public ZoneMetadata[] Zones;
    /// <summary>
    /// Layout code per cell, (Size.x + 1) by (Size.y + 1).
    /// </summary>
    public byte[,] Blocks;
    public Vector2Int Size;
    public Vector2Int ExitPos;
    public int EnterHeight;
    public int StartHeight;

    public bool IsContainsWowLocation;
    public bool IsWowLocationOpened;
    public bool IsPickupingWowLocationResource;
    public bool IsContainsRelic;
    public string WowLocationRelicName;
    /// <summary>
    /// Index of the wow room in the biome's WowRooms; below 0 when the biome has none.
    /// </summary>
    public int RoomLocationIndex = -1;
}
