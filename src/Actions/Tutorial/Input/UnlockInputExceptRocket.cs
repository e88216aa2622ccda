using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockInputExceptRocket : TutorialAction
    {
        // разблокируем все интпуты, кроме интпутов, связанных с ракетницей
        public override IEnumerator Handle(TutorialContext context)
        {
            // Rocket launcher inputs keep their current state; completes in one frame.
            context.Input.UnlockAllExceptRocket();
            yield break;
        }
    }
}
