using System;
using UnityEngine;

/// <summary>
/// Decides whether a cell lies inside a layout.
/// </summary>
public interface ILevelGenerator
{
    bool CanGenerate(Vector3Int startPoint, Vector3Int endPoint, Vector3Int position, params Func<Vector3Int, bool>[] customCheck);
}
