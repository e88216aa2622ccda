/// <summary>
/// Size class of a dungeon branch, read from its room size tag.
/// </summary>
public enum DungeonSize
{
    Small,
    Medium,
    Large
}
