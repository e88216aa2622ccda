using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blocks of one tier in a zone: their cells and health.
/// </summary>
public class BlockMetadata
{
    public string Name;
    public int Count;
    public List<Vector2Int> Positions;
    public int BlockHealth;
}
