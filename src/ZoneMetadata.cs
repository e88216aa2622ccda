/// <summary>
/// One generated zone of a biome: its blocks per tier, base (0) and rare (1) ore, voids and relic.
/// </summary>
public class ZoneMetadata
{
    public string Name;
    public BlockMetadata[] Blocks;
    public ResourceMetadata[] Resources;
    public VoidMetadata Voids;
    public string RelicName;
    public bool IsCanContainsRelic;
}
