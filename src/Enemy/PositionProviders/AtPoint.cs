/*
 * Picks a random spawn position among the given points whose tag equals Tag. When none match, it
 * logs an error and returns false with a zero position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.PositionProviders
{
    public class AtPoint : IEnemyPositionProvider
    {
        public PointTag Tag;

        public bool TryGet(List<EnemySpawnPoint> spawnPoints, out Vector2 position)
        {
            List<Vector2> points = new List<Vector2>();
            position = Vector2.zero;
            for (int i = 0; i < spawnPoints.Count; i++)
            {
                // Only live points count, because Unity's bool conversion of an object is false
                // once it is destroyed.
                if (spawnPoints[i].Tag == Tag && spawnPoints[i])
                    points.Add(spawnPoints[i].transform.position);
            }

            if (points.Count > 0)
            {
                var index = Random.Range(0, points.Count);
                position = points[index];
                return true;
            }

            Log.e($"Can't spawn enemy at point with tag '{Tag}'");
            return false;
        }
    }
}
