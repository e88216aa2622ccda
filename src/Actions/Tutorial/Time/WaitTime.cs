/*
 * Tutorial step that pauses for Seconds with WaitForSeconds, which counts scaled game time, so a
 * zero timeScale stalls it.
 */
using System.Collections;
using UnityEngine;

namespace Actions.Tutorial.Time
{
    public class WaitTime : TutorialAction
    {
        // ожидаемое время в секундах
        public float Seconds;
        
        public override IEnumerator Handle(TutorialContext context)
        {
            // ожидаемое сколько-то секунд
            yield return new WaitForSeconds(Seconds);
        }
    }
}
