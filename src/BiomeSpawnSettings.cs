using System;
using System.Collections.Generic;

/// <summary>
/// One tier's entry for a biome: how many copies of it the tier gets, the weights of its room
/// sizes, and the wow location or wow rooms it may host.
/// </summary>
[Serializable]
public class BiomeSpawnSettings
{
    public BiomeDescription Biome;
    public LocationDescription WowLocation;
    public List<LocationDescription> WowRooms = new List<LocationDescription>();
    public int Weight = 1;
    /// <summary>
    /// Short, medium and large, in that order.
    /// </summary>
    public List<RoomSizeWeight> RoomWeight = new List<RoomSizeWeight>();

    [Serializable]
    public class RoomSizeWeight
    {
        public RoomSizeTag Size;
        public float Weight;
    }
}
