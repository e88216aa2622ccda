using System.Collections;

namespace Actions.Tutorial.Input
{
    public class UnlockInputExceptTurretSwitch : TutorialAction
    {
        // разблокируем все интпуты, кроме интпутов, связанных с переключением между турелями
        public override IEnumerator Handle(TutorialContext context)
        {
            // Turret switching inputs keep their current state; completes in one frame.
            context.Input.UnlockAllExceptTurretSwitch();
            yield break;
        }
    }
}
