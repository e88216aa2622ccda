/*
 * One-shot tutorial step that delegates to context.Input.LockAllExceptDocking; its enumerator
 * yields no value.
 */
using System.Collections;

namespace Actions.Tutorial.Input
{
    public class LockInputExceptDocking : TutorialAction
    {
        // блокиурем все инпуты, кроме докинга
        public override IEnumerator Handle(TutorialContext context)
        {
            context.Input.LockAllExceptDocking();
            yield break;
        }
    }
}
