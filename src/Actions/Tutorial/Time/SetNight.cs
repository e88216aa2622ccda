/*
 * One-shot tutorial step that calls context.Time.NextNight and ends without yielding any value.
 */
using System.Collections;

namespace Actions.Tutorial.Time
{
    public class SetNight : TutorialAction
    {
        public override IEnumerator Handle(TutorialContext context)
        {
            // устанавливаем ночь
            context.Time.NextNight();
            yield break;
        }
    }
}
