using UnityEngine;

/// <summary>
/// Reveals the level around a position.
/// </summary>
public interface ILevelFog
{
    void NotifyVisible(Vector3 playerPosition);
}
