using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses where a wave enemy appears among the spawn points.
/// </summary>
public interface IEnemyPositionProvider
{
    /// <summary>
    /// False, with position zero, when no spawn point fits.
    /// </summary>
    bool TryGet(List<EnemySpawnPoint> spawnPoints, out Vector2 position);
}
