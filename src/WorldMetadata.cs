/// <summary>
/// The generated world: its tiers ordered by height.
/// </summary>
public class WorldMetadata
{
    public TierMetadata[] Tiers;
}
