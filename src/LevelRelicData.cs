using System;

/// <summary>
/// Relic vein: one cell that holds a single relic.
/// </summary>
[Serializable]
public class LevelRelicData : LevelVeinData
{
}
