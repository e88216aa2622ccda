/*
 * One-shot tutorial step that delegates to context.Input.UnlockAllExceptDocking and ends without
 * yielding any value.
 */
using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockInputExceptDocking : TutorialAction
    {
        public override IEnumerator Handle(TutorialContext context)
        {
            // разблокируем все инпуты, кроме докинга
            context.Input.UnlockAllExceptDocking();
            yield break;
        }
    }
}
