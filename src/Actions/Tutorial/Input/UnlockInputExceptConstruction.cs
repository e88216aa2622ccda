using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockInputExceptConstruction : TutorialAction
    {
        // разблокировать все интпуты, кроме блоков, связанных с постройкой
        public override IEnumerator Handle(TutorialContext context)
        {
            // Construction inputs keep their current state; completes in one frame.
            context.Input.UnlockAllExceptConstruction();
            yield break;
        }
    }
}
