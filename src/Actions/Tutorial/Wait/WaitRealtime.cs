/*
 * Tutorial step that waits Time seconds with WaitForSecondsRealtime, which ignores Time.timeScale,
 * so it still ends when timeScale is zero.
 */
using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Wait
{
    public class WaitRealtime : TutorialAction
    {
        // время ожидания
        public float Time;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // ожидняем указанное время
            yield return new WaitForSecondsRealtime(Time);
        }
    }
}
