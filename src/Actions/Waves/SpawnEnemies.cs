using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Enemy.PositionProviders;
using UnityEngine;

namespace Actions.Waves
{
    /// <summary>
    /// Spawns the configured enemies one after another at the foe's spawn points, then waits until
    /// every enemy it spawned is gone. Each enemy appears where Position puts it, or else at a
    /// spawn point tagged with the enemy's DefaultPoint; an enemy with no such point is skipped.
    /// </summary>
    public class SpawnEnemies : IWaveAction
    {
        public List<EnemyDescription> Enemies = new List<EnemyDescription>();
        public IEnemyPositionProvider Position;
        /// <summary>
        /// Seconds between two spawns.
        /// </summary>
        public float SpawnDelay = 0.5f;

        public async Task Handle(FoeEntity foeEntity, CancellationToken token)
        {
            List<IUnitEntity> spawned = new List<IUnitEntity>();

            for (int i = 0; i < Enemies.Count && !token.IsCancellationRequested; i++)
            {
                if (i > 0 && SpawnDelay > 0)
                {
                    // The foe waits this long after its last enemy dies before it ends the wave,
                    // so the wave is not over between two spawns.
                    foeEntity.AwaitedSpawnWaveTime = SpawnDelay;
                    try
                    {
                        await Task.Delay((int)(SpawnDelay * 1000), token);
                    }
                    catch (TaskCanceledException)
                    {
                        return;
                    }
                }

                IEnemyPositionProvider provider = Position ?? new AtPoint { Tag = Enemies[i].DefaultPoint };
                if (!provider.TryGet(foeEntity.EnemySpawnPoints, out Vector2 position))
                {
                    continue;
                }

                IUnitEntity enemy = foeEntity.CreateEnemy(Enemies[i], position, System.Array.Empty<Vector3>());
                if (enemy != null)
                {
                    spawned.Add(enemy);
                }
            }

            // At least one frame passes, so a caller that repeats the wave never spins in place.
            do
            {
                await Task.Yield();
            }
            while (!token.IsCancellationRequested && spawned.Exists(enemy => foeEntity.EnemyEntities.Contains(enemy as UnitEntity)));
        }
    }
}
