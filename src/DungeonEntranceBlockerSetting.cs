/// <summary>
/// Settings of the dungeon entrance blocker; the code reads none of them.
/// </summary>
public class DungeonEntranceBlockerSetting : Balance.BalanceObject
{
}
