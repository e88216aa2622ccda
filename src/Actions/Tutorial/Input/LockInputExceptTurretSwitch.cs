using System.Collections;
using System.Collections.Generic;

namespace Actions.Tutorial.Input
{
    public class LockInputExceptTurretSwitch : TutorialAction
    {
        // блокируем все интпуты, кроме интпутов, связанных с переключением между турелями
        public override IEnumerator Handle(TutorialContext context)
        {
            // Applies at once; only turret switching inputs stay usable afterwards.
            context.Input.LockAllExceptTurretSwitch();
            yield break;
        }
    }
}
