/*
 * Tutorial step that waits Time seconds of scaled game time through WaitForSeconds, the same as
 * WaitTime.
 */
using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Wait
{
    public class Wait : TutorialAction
    {
        // время ожидания
        public float Time;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // ожидаем указанное время
            yield return new WaitForSeconds(Time);
        }
    }
}
