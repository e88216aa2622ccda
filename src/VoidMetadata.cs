using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The void cells of a zone.
/// </summary>
public class VoidMetadata
{
    public List<Vector2Int> Positions;
    public int Count;
}
