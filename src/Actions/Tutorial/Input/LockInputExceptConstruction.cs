using System.Collections;

namespace Actions.Tutorial.Input
{
    public class LockInputExceptConstruction : TutorialAction
    {
        // блокируем все интпуты, кроме интпутов, связанных с постройкой блоков
        public override IEnumerator Handle(TutorialContext context)
        {
            // Applies at once; only construction inputs stay usable afterwards.
            context.Input.LockAllExceptConstruction();
            yield break;
        }
    }
}
