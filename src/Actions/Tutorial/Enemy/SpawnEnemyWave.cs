/*
 * Tutorial step that starts the configured wave against context.Foe with no cancellation. The
 * returned task is not awaited, so the step ends while the wave may still run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Actions.Tutorial.Enemy
{
    public class SpawnEnemyWave : TutorialAction
    {
        // волна для спавна
        public WaveSetting Wave;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // спавним следующую волну врагов
            Wave.Wave.Handle(context.Foe, CancellationToken.None);
            yield break;
        }
    }
}
