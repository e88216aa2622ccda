using System.Collections;

namespace Actions.Tutorial.Input
{
    public class InputDeatachLockToggle : TutorialAction
    {
        // ставим заблокирован ли интпут на отсоединение от ракетницы
        public bool IsLocked;
        
        /// <summary>
        /// True locks detaching from the rocket launcher and false unlocks it; completes
        /// immediately.
        /// </summary>
        public override IEnumerator Handle(TutorialContext context)
        {
            context.Input.DeatachLockToggle(IsLocked);
            yield break;
        }
    }
}
