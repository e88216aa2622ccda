using UnityEngine;

/// <summary>
/// One generated tier: its height range, the direction its biomes were laid in, its biomes and
/// its story rooms.
/// </summary>
public class TierMetadata
{
    public string Name;
    /// <summary>
    /// Lower (x) and upper (y) height of the tier.
    /// </summary>
    public Vector2Int Borders;
    public bool ToDown;
    public BiomeMetadata[] Biomes;
    public StoryRoomMetadata[] Rooms;
}
