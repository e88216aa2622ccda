using System.Collections.Generic;
using Balance;
using UnityEngine;

/// <summary>
/// A room layout baked from a room grid: a code per cell (0 outside, 1 unbreakable, 2 enter,
/// 3 exit, 9 inside), the occupied bounds, and the enter and exit cells.
/// </summary>
public class RoomDescription : BalanceObject
{
    /// <summary>
    /// Kept equal to the asset name, so it can be read off the main thread during generation.
    /// </summary>
    public string Name;
    public byte[,] RoomData;
    public Vector2Int Min;
    public Vector2Int Max;
    public Vector2Int Size;
    public List<Vector3Int> Enters = new List<Vector3Int>();
    public List<Vector3Int> Exits = new List<Vector3Int>();

    protected virtual void OnEnable()
    {
        Name = name;
    }
}
