/*
 * One-shot tutorial step that calls context.Input.UnlockAll; its enumerator yields no value.
 */
using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockAll : TutorialAction
    {
        // разблокируем все интпуты в игре
        public override IEnumerator Handle(TutorialContext context)
        {
            context.Input.UnlockAll();
            yield break;
        }
    }
}
