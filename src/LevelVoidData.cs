using System;
using UnityEngine;

/// <summary>
/// Void vein: empty pockets of CountInTheVein.x to .y cells.
/// </summary>
[Serializable]
public class LevelVoidData : LevelVeinData
{
    public Vector2Int CountInTheVein = new Vector2Int(3, 8);
}
