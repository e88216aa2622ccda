using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Input
{
    public class LockInputExceptRocket : TutorialAction
    {
        // блокируем все интпуты, кроме интпутов, связанных с ракетницей
        public override IEnumerator Handle(TutorialContext context)
        {
            // Applies at once; only rocket launcher inputs stay usable afterwards.
            context.Input.LockAllExceptRocket();
            yield break;
        }
    }
}
