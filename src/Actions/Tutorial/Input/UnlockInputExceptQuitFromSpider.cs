using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockInputExceptQuitFromSpider : TutorialAction
    {
        // разблокирует все инпуты игрока, кроме интпута выхода из паука
        public override IEnumerator Handle(TutorialContext context)
        {
            // The quit-from-spider input keeps its current state; completes in one frame.
            context.Input.UnlockAllExceptQuitFromSpider();
            yield break;
        }
    }
}
