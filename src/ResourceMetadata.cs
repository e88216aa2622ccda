using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ore of one resource kind in a zone: its cells, the ore in each (PosCounts pairs by index
/// with Positions) and the total.
/// </summary>
public class ResourceMetadata
{
    public string Name;
    public ResourceTag Tag;
    public List<Vector2Int> Positions;
    public List<int> PosCounts;
    public int Count;
}
