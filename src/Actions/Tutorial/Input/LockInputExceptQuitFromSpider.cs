using System.Collections;

namespace Actions.Tutorial.Input
{
    public class LockInputExceptQuitFromSpider : TutorialAction
    {
        // блокирует все интпуты игрока, кроме интпута выхода из паука
        public override IEnumerator Handle(TutorialContext context)
        {
            // Applies at once; quitting the spider stays the only usable input.
            context.Input.LockAllExceptQuitFromSpider();
            yield break;
        }
    }
}
