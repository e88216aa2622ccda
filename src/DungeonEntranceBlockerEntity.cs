/// <summary>
/// Session part that guards the dungeon entrance, configured by DungeonEntranceBlockerSetting. No
/// code asks anything of it, so it only takes part in the session's start and end.
/// </summary>
public class DungeonEntranceBlockerEntity : SessionEntityBase
{
}
